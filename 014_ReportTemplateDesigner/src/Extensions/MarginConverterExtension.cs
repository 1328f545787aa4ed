/*
 * Computes a left-only Thickness that centres a report page horizontally and shifts it further
 * when too little space remains. The screen width comes from the working area of the first
 * non-primary screen if one exists, otherwise from the WPF work area. Any value that is not an
 * RTPageSize gives a zero Thickness.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Markup;
using Alsaren.miviVel.Report.Interfaces;

namespace ReportTemplateDesigner.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class MarginConverterExtension : MarkupExtension
    {
        class MarginConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is RTPageSize rTPageSize)
                {
                    double screenWidth = System.Windows.SystemParameters.WorkArea.Width;
                    var screen = Screen.AllScreens.FirstOrDefault(s => !s.Primary);
                    if (screen != null)
                        screenWidth = screen.WorkingArea.Width;
                    double reportWidth = rTPageSize.Width * 4 / 3;
                    int mitigationLeftMargin = 290;
                    double margin = (screenWidth - reportWidth) / 2;
                    // Example on a 1920-wide screen: a page scaled to 1200 gives a margin of 360,
                    // which is kept. A page scaled to 1500 gives 210, which is at most 290, so it
                    // becomes (1920-1500-290)/2 = 65. A negative result is clamped to 0.
                    if (margin <= mitigationLeftMargin)
                    {
                        margin = (screenWidth - reportWidth - mitigationLeftMargin) / 2;
                        margin = margin > 0 ? margin : 0;
                    }
                    
                    return new System.Windows.Thickness(margin > 0 ?  margin : 0, 0, 0, 0);
                }
                return new System.Windows.Thickness(0);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
        private static MarginConverter _converter = null;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return (_converter = _converter ?? (new MarginConverter()));
        }
    }
}
