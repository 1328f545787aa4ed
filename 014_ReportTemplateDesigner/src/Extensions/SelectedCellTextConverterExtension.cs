/*
 * Converts a TableInfo selection into a translated label such as "3X4 Table", or the translated
 * "InsertTable" text when the value is not a TableInfo. The converter is cached per extension
 * instance, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Syncfusion.Windows.Tools.Controls;
using Alsaren.IUS.Common.Utilities;

namespace ReportTemplateDesigner.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    class SelectedCellTextConverterExtension : MarkupExtension
    {
        class SelectedCellTextConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is TableInfo info)
                {
                    // Row and Column are shown one-based, so Row 2 and Column 3 display as "3X4"
                    // followed by the translated word for Table.
                    return string.Format("{0}X{1} {2}", info.Row + 1, info.Column + 1, TranslateHelper.Translate("Table"));
                }
                return TranslateHelper.Translate("InsertTable");
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
        private SelectedCellTextConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return (_converter = _converter ?? (new SelectedCellTextConverter()));
        }
    }
}
