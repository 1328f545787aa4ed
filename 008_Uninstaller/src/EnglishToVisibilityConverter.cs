/*
 * Decides whether English content is shown, giving the opposite result to
 * ChineseToVisibilityConverter for the same culture name, except when IsCarotid is true, where
 * both collapse. ProvideValue returns the instance made by the static constructor, so every XAML
 * use shares one converter.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Uninstaller
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    class EnglishToVisibilityConverter : MarkupExtension, IValueConverter
    {
        private readonly bool _isAllInOne = Directory.Exists(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersonalFlyinsonoDependencies"));

        public static EnglishToVisibilityConverter Converter { get; private set; }

        public EnglishToVisibilityConverter()
        {
            // constructor
        }

        static EnglishToVisibilityConverter()
        {
            Converter = new EnglishToVisibilityConverter();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (_isAllInOne && !OEMHelper.IsCarotid)
            {
                // An all-in-one install always shows English content, whatever the culture.
                return Visibility.Visible;
            }

            if (!OEMHelper.IsCarotid && value != null)
            {
                // Any non-null culture other than "zh-CN", for example "en-US" or "zh-TW", gives
                // Visible.
                return (string) value == "zh-CN" ? Visibility.Collapsed : Visibility.Visible;
            }

            // Reached only when IsCarotid is true or value is null.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new EnglishToVisibilityConverter());
        }
        
    }
}
