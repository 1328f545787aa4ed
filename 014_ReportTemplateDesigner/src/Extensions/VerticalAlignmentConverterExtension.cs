/*
 * Maps the report's VerticalLayout values onto WPF VerticalAlignment for bindings. ProvideValue
 * creates one converter on first use and hands that same instance to every later use.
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
    public class VerticalAlignmentConverterExtension : MarkupExtension
    {
        private static VerticalAlignmentConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new VerticalAlignmentConverter());
        }

        private class VerticalAlignmentConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is VerticalLayout layout)
                {
                    switch (layout)
                    {
                        case VerticalLayout.Center:
                            return VerticalAlignment.Center;
                        case VerticalLayout.Top:
                            return VerticalAlignment.Top;
                        case VerticalLayout.Bottom:
                            return VerticalAlignment.Bottom;
                    }
                }

                // Null, values that are not VerticalLayout, and any layout other than Center, Top
                // or Bottom all fall through to Stretch, so the element fills its slot.
                return VerticalAlignment.Stretch;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Only one-way bindings work, because pushing a value back to the source throws.
                throw new NotImplementedException();
            }
        }
    }
}
