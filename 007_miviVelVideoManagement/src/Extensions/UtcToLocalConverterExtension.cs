/*
 * Formats a bound DateTime as local-time text in year-month-day hour:minute form through one
 * shared converter instance; conversion runs one way.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Markup;

namespace miviVel.Video.Management.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    internal class UtcToLocalConverterExtension : MarkupExtension, IValueConverter
    {
        public static  UtcToLocalConverterExtension Converter { get; private set; }
        static UtcToLocalConverterExtension()
        {
            Converter = new UtcToLocalConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new UtcToLocalConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // A non-DateTime value throws InvalidCastException here; ToLocalTime treats a Kind
                // of Unspecified as UTC and returns a Local value unchanged.
                var dateTime = (DateTime)value;
                // ToString uses the thread's current culture rather than the culture argument: ':'
                // is replaced by that culture's time separator, '-' stays literal, and HH is the
                // 24-hour clock.
                return dateTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
            }

            // Null input throws instead of producing text, so the bound source has to hold a
            // value.
            throw new InvalidDataException("[UtcToLocalConverterExtension] Null value can not be converted.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
