/*
 * Turns an image name bound in XAML into whatever LoadImageHelper.LoadImageBytes returns for it,
 * and serves one static shared converter.
 */
using DicomDisplayPlugin.Common.Utilities;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DicomDisplayPlugin.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ToImageSourceConverterExtension : MarkupExtension, IValueConverter
    {
        public static ToImageSourceConverterExtension Converter { get; private set; }

        static ToImageSourceConverterExtension()
        {
            Converter = new ToImageSourceConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new ToImageSourceConverterExtension());
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string imageName)
            {
                return LoadImageHelper.LoadImageBytes(imageName, true);
            }

            // UnsetValue tells the binding that no value was produced, so it uses its
            // FallbackValue or the property default instead of receiving null.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
