/*
 * Turns a color string bound in XAML into a Brush through WPF's BrushConverter, and falls back to
 * a black brush for any value that is not a string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace DicomDisplayPlugin.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class StringToBrushConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Converter is an instance property, so the cached converter belongs to this extension
        /// object, and ProvideValue creates one new converter per extension object.
        /// </summary>
        public StringToBrushConverterExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new StringToBrushConverterExtension());
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string colorStr)
            {
                // Strings like "Red" or "#FF0000" become brushes; an unrecognized string makes
                // ConvertFromString throw instead of falling back to black.
                return new BrushConverter().ConvertFromString(colorStr) as Brush;
            }
            else
            {
                return new SolidColorBrush(Colors.Black);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
