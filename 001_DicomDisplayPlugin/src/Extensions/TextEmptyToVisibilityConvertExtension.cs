/*
 * Shows an element when the bound text is null or empty and collapses it otherwise, with a
 * "Reverse" parameter flipping the result. A static constructor creates the one shared instance
 * that ProvideValue returns.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DicomDisplayPlugin.Extensions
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
            // The parameter is compared by its ToString text, exactly and case-sensitively, so
            // "reverse" does not invert.
            var reverse = parameter != null && parameter.ToString() == "Reverse";
            // Non-string values, such as a number, are treated as empty because the as cast yields
            // null.
            if (string.IsNullOrEmpty(value as string))
            {
                return reverse ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                return reverse ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
