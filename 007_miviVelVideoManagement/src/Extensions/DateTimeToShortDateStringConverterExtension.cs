/*
 * Formats a DateTime as year-month-day text for display. The converter never throws on bad input.
 * Null or a value of another type makes the cast fail, which is logged, and the default DateTime
 * is formatted instead. The result is then "0001-01-01". XAML gets the shared instance from the
 * static constructor.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Log;

namespace miviVel.Video.Management.Extensions
{
    [MarkupExtensionReturnTypeAttribute(typeof(IValueConverter))]
    public class DateTimeToShortDateStringConverterExtension : MarkupExtension, IValueConverter
    {
        public static DateTimeToShortDateStringConverterExtension Converter { get; private set; }

        static DateTimeToShortDateStringConverterExtension ()
        {
            Converter = new DateTimeToShortDateStringConverterExtension();
        }

        /// <summary>
        /// 时间类型转换短时间字符串转换器(yyyy-MM-dd)
        /// </summary>
        public DateTimeToShortDateStringConverterExtension ():base()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new DateTimeToShortDateStringConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dateTimeValue = new DateTime();
            try
            {
                // Unboxing accepts only a boxed DateTime, so a date string or a null value ends in
                // the catch.
                dateTimeValue = (DateTime)value;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"DateTimeToShortDateStringConverterExtension ex: {ex}");
            }
            
            // In a custom format string '-' is a literal, so the separators stay hyphens under any
            // culture.
            return dateTimeValue.ToString("yyyy-MM-dd");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
