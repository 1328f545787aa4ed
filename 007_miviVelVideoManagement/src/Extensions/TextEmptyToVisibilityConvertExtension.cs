/*
 * Turns text into a visibility for XAML bindings: empty text shows the element, other text
 * collapses it, and the parameter Reverse swaps the two. One shared instance serves every markup
 * use, and conversion runs one way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace miviVel.Video.Management.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class TextEmptyToVisibilityConvertExtension: MarkupExtension, IValueConverter
    {
        public static  TextEmptyToVisibilityConvertExtension Converter { get; private set; }
        static TextEmptyToVisibilityConvertExtension()
        {
            Converter = new TextEmptyToVisibilityConvertExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new TextEmptyToVisibilityConvertExtension());
        }


        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The match is exact and case-sensitive, so reverse or REVERSE keeps normal mode.
            var reverse = parameter != null && parameter.ToString() == "Reverse";
            // A non-string value becomes null through the as cast and counts as empty; for
            // example, an int 5 yields Visible, or Collapsed with Reverse.
            if (string.IsNullOrEmpty(value as string))
            {
                return reverse ? Visibility.Collapsed : Visibility.Visible;
            }
            return reverse ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
