/*
 * Shows the translated "NoValue" text in place of a blank string. Any other string passes through
 * unchanged. XAML gets the shared instance from the static constructor.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;

namespace miviVel.Video.Management.Extensions
{
    [MarkupExtensionReturnTypeAttribute(typeof(IValueConverter))]
    public class EmptyStringToNoValueConvertExtension : MarkupExtension, IValueConverter
    {
        public static EmptyStringToNoValueConvertExtension Converter { get; private set; }

        static EmptyStringToNoValueConvertExtension()
        {
            Converter = new EmptyStringToNoValueConvertExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new EmptyStringToNoValueConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string values also give null from the as-cast, so a bound number or date shows
            // the NoValue text rather than itself.
            if (string.IsNullOrWhiteSpace(value as string))
            {
                return TranslateHelper.Translate("NoValue");
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
