/*
 * Supplies one shared multi-value converter that turns an RTColor and a bool flag into a WPF Color
 * or SolidColorBrush, inverting the RGB channels when the flag is true. ProvideValue creates the
 * converter lazily in a static field, so every use of the extension gets the same instance.
 * Conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.miviVel.Report.Interfaces;

namespace ReportTemplateDesigner.Extensions
{
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class InvertColorConverterExtension : MarkupExtension
    {
        class ColorConverter : IMultiValueConverter
        {

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // With fewer than two bound values the target is left unchanged instead of
                // receiving a default colour.
                if (values == null || values.Length < 2)
                {
                    return Binding.DoNothing;
                }
                // Transparent is kept when the first value is not an RTColor or the second is not
                // a bool.
                var color = Colors.Transparent;
                if (values[0] is RTColor)
                {
                    RTColor rtColor = (RTColor)values[0];
                    if (values[1] is bool)
                    {
                        var isInvert = (bool)values[1];
                        color = Color.FromArgb(rtColor.A, rtColor.R, rtColor.G, rtColor.B);
                        if (isInvert)
                        {
                            // Each colour channel is subtracted from 255 and alpha is kept. For
                            // example, R=200 becomes 55.
                            color = Color.FromArgb(rtColor.A, (byte)(255 - rtColor.R), (byte)(255 - rtColor.G),
                                (byte)(255 - rtColor.B));
                        }
                    }
                }

                // A Color target gets the struct itself; any other target type gets a new brush
                // built from it.
                if (targetType == typeof(Color))
                {
                    return color;
                }
                return new SolidColorBrush(color);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        private static ColorConverter _converter = null;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return (_converter = _converter ?? (new ColorConverter()));
        }
    }
}
