/*
 * Shows a font family name in its Chinese form when the current language is "Chinese" and the
 * installed font has a zh-cn name. Otherwise the name passes through unchanged. There is no static
 * constructor, so Converter stays null until ProvideValue first runs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using miviVel.Video.Management.Helpers;
using Alsaren.IUS.Common.Utilities;

namespace miviVel.Video.Management.Extensions
{
    public class FontFamilyLocalizationExtension : MarkupExtension, IValueConverter
    {
        public static FontFamilyLocalizationExtension Converter { get;private set;}

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new FontFamilyLocalizationExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue lets the target fall back to its default instead of showing an empty
            // name.
            if (value == null)
                return DependencyProperty.UnsetValue;

            // Matching on Source is exact and case-sensitive, so a name that differs in case is
            // treated as unknown.
            FontFamily fontFamily = Fonts.SystemFontFamilies.FirstOrDefault(f => f.Source == value.ToString());
            if (fontFamily == null)
                return DependencyProperty.UnsetValue;

            if (TranslateHelper.CurrentLanguage == "Chinese" && fontFamily.FamilyNames.TryGetValue(XmlLanguage.GetLanguage("zh-cn"), out var outString))
                return outString;
            else
                return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
