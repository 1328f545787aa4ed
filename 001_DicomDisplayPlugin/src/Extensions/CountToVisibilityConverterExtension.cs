/*
 * Shows an element only when the bound value's text parses as an integer greater than zero, and
 * serves one shared converter that the static constructor creates.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DicomDisplayPlugin.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class CountToVisibilityConverterExtension : MarkupExtension, IValueConverter
    {
        public static CountToVisibilityConverterExtension Converter { get; private set; }

        static CountToVisibilityConverterExtension()
        {
            Converter = new CountToVisibilityConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The null check only matters if Converter has been cleared, since the static
            // constructor already set it.
            return Converter ?? (Converter = new CountToVisibilityConverterExtension());
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int intValue = 0;
            if (value != null)
            {
                // A failed parse leaves intValue at 0, so null, "abc" or a number too large for
                // int give Collapsed; 3 gives Visible, while 0 or -2 give Collapsed.
                int.TryParse(value.ToString(), out intValue);
            }
            return (intValue>0 ? Visibility.Visible : Visibility.Collapsed);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            return ((Visibility)value) == Visibility.Visible;
        }
    }
}
