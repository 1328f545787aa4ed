/*
 * Turns a byte array into an image source through BitmapSourceHelper.BytesToBitmapSource. Null and
 * anything that is not a byte array pass through unchanged, so a property that already holds an
 * image still binds. XAML gets the shared instance from the static constructor.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using miviVel.Video.Management.Helpers;

namespace miviVel.Video.Management.Extensions
{
    [MarkupExtensionReturnTypeAttribute(typeof(IValueConverter))]
    public class BytesToImageSourceConvertExtension : MarkupExtension, IValueConverter
    {
        public static BytesToImageSourceConvertExtension Converter { get; private set; }

        static BytesToImageSourceConvertExtension()
        {
            Converter = new BytesToImageSourceConvertExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new BytesToImageSourceConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
           
            // The is-check already rejects null, so only a real byte array reaches the helper.
            if ((value is byte[]) && (value as byte[]) != null)
            {
                return BitmapSourceHelper.BytesToBitmapSource(value as byte[]);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
