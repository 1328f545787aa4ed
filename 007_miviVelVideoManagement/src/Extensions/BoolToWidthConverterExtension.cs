/*
 * Maps a bool to a column width: true gives GridLength.Auto, and false or null gives the star
 * string "0.7*". ProvideValue returns the single instance built by the static constructor.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace miviVel.Video.Management.Extensions
{
    [MarkupExtensionReturnTypeAttribute(typeof(IValueConverter))]
    public class BoolToWidthConverterExtension : MarkupExtension, IValueConverter
    {
        public static BoolToWidthConverterExtension Converter { get; private set; }

        static BoolToWidthConverterExtension()
        {
            Converter = new BoolToWidthConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new BoolToWidthConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // A non-null value that is not a bool makes this cast throw. The false branch
                // returns a string rather than a GridLength, so the target has to accept that
                // form.
                return (bool)value == true ? (object)GridLength.Auto : "0.7*";
            }
            else
            {
                return "0.7*";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
