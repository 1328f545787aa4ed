/*
 * Two-way value converter between point and millimetre values through UnitTransformHelper. Both
 * directions parse the string form of the input as a double, so numbers and numeric strings are
 * both accepted. Null or unparsable input yields 0.0. The cached converter is an instance field,
 * so each extension instance creates its own converter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.miviVel.ReportTemplate.ViewModel.Utilities;

namespace ReportTemplateDesigner.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class PtToMMConverterExtension : MarkupExtension
    {
        class PtToMMConverter : IValueConverter
        {

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                    return 0.0;
                // The parse uses the current thread culture, not the culture argument, so "12,5"
                // and "12.5" are read differently depending on the locale.
                if (double.TryParse(value.ToString(), out double result))
                {
                    return UnitTransformHelper.ConvertPtTomm(result);
                }
                return 0.0;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                    return 0.0;
                if (double.TryParse(value.ToString(), out double result))
                {
                    // Mirrors Convert, turning an edited millimetre value back into points.
                    return UnitTransformHelper.ConvertMMToPt(result);
                }
                return 0.0;
            }
        }
        private PtToMMConverter _converter = null;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return (_converter = _converter ?? (new PtToMMConverter()));
        }
    }
}
