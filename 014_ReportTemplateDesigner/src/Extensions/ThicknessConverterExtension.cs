/*
 * Turns an RTThickness into a WPF Thickness by scaling each side by 4/3. Used with no argument, it
 * returns a shared converter for a Binding. Given a number or an RTThickness, it converts that
 * value once when the XAML is loaded and returns the Thickness itself.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.miviVel.Report.Interfaces;

namespace ReportTemplateDesigner.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ThicknessConverterExtension : MarkupExtension
    {
        private readonly bool _forBinding;
        private readonly RTThickness _value;
        /// <summary>
        /// Created on the first ProvideValue and then shared by every instance of the extension, in
        /// both modes.
        /// </summary>
        private static ThicknessConverter _converter;

        public ThicknessConverterExtension()
        {
            _forBinding = true;
        }

        public ThicknessConverterExtension(double value)
            : this(new RTThickness(value))
        {
        }

        public ThicknessConverterExtension(RTThickness value)
        {
            _value = value;
            _forBinding = false;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new ThicknessConverter();
            }

            if (!_forBinding)
            {
                return ((IValueConverter)_converter).Convert(_value, typeof(Thickness), null, null);
            }

            return _converter;
        }

        private class ThicknessConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is RTThickness thickness)
                {
                    // Each side is multiplied by 4 before the division by 3, so a side of 3
                    // becomes 4 and a side of 6 becomes 8.
                    return new Thickness()
                    {
                        Left = thickness.Left * 4 / 3,
                        Top = thickness.Top * 4 / 3,
                        Right = thickness.Right * 4 / 3,
                        Bottom = thickness.Bottom * 4 / 3
                    };

                }

                // Anything other than an RTThickness, including null, yields a Thickness of zero
                // on all sides.
                return new Thickness(0);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

    }
}
