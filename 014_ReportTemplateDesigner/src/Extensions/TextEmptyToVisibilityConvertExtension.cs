/*
 * Converts text to Visibility. By default an element shows only while the bound text is empty;
 * with the "Reverse" parameter it shows only while the text is non-empty. Every ProvideValue
 * returns the one shared instance created in the static constructor.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace ReportTemplateDesigner.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class TextEmptyToVisibilityConvertExtension : MarkupExtension, IValueConverter
    {
        public static TextEmptyToVisibilityConvertExtension Converter { get; private set; }

        static TextEmptyToVisibilityConvertExtension()
        {
            Converter = new TextEmptyToVisibilityConvertExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new TextEmptyToVisibilityConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a string counts as empty, so a number gives Visible without
            // "Reverse". The text "abc" gives Collapsed, or Visible with "Reverse".
            bool isReverse = parameter != null && parameter.ToString() == "Reverse";
            if (string.IsNullOrEmpty(value as string))
            {
                return isReverse ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                return isReverse ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings can use this converter, because updating the source throws.
            throw new NotImplementedException();
        }
    }
}
