/*
 * Decides whether Chinese-only content is shown by turning a culture name into a Visibility, and
 * is the mirror of EnglishToVisibilityConverter. XAML uses it as a markup extension, and
 * ProvideValue hands out the one shared instance made by the static constructor.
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
    class ChineseToVisibilityConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// True when a PersonalFlyinsonoDependencies folder sits beside the executable; each
        /// instance checks this once, when it is built.
        /// </summary>
        private readonly bool _isAllInOne = Directory.Exists(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersonalFlyinsonoDependencies"));

        public static ChineseToVisibilityConverter Converter { get; private set; }

        public ChineseToVisibilityConverter()
        {
            // constructor
        }

        static ChineseToVisibilityConverter()
        {
            Converter = new ChineseToVisibilityConverter();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // When IsCarotid is true, every path ends in Collapsed; otherwise an all-in-one
            // install hides Chinese content whatever the culture.
            if (_isAllInOne && !OEMHelper.IsCarotid)
            {
                return Visibility.Collapsed;
            }

            if (!OEMHelper.IsCarotid && value != null)
            {
                // For example "zh-CN" gives Visible and "en-US" gives Collapsed; the cast throws
                // if value is not a string.
                return (string)value == "zh-CN" ? Visibility.Visible : Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new ChineseToVisibilityConverter());
        }

    }
}
