/*
 * Holds a StringValue and keeps ValueCell's default refresh, which shows FormatedValues[1].
 */
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.WorkSheets;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    class StringValueCell : ValueCell<StringValue>
    {
        internal StringValueCell(WorkSheetColumn column, ValueRow row, StringValue value)
            : base(column, row, value)
        {
        }
    }
}
