/*
 * Scales a number by 1.3, so a font size of 20 becomes 26. Values that do not parse as numbers,
 * and null, are returned unchanged. XAML gets the shared instance from the static constructor.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace miviVel.Video.Management.Extensions
{
    [MarkupExtensionReturnTypeAttribute(typeof(IValueConverter))]
    class EnlargeSizeConverterExtension : MarkupExtension, IValueConverter
    {
        public static EnlargeSizeConverterExtension Converter { get; private set; }

        static EnlargeSizeConverterExtension()
        {
            Converter = new EnlargeSizeConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new EnlargeSizeConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double outNumber;
            // The value is formatted and parsed again under the current culture, so any numeric
            // type or numeric string is accepted.
            if (value != null && double.TryParse(value.ToString(),out outNumber))
            {
                return outNumber * 1.3;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
