/*
 * Shows a FloatValue by formatting it in its row's current Unit, so the text follows the unit
 * whenever ValueRow.OnUnitChanged refreshes the cell.
 */
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    internal class FloatValueCell : ValueCell<FloatValue>
    {
        internal FloatValueCell(WorkSheetColumn column, ValueRow row, FloatValue value)
            : base(column, row, value)
        {
        }

        protected override void OnRefresh()
        {
            using (LockOnUpdating())
            {
                if (Value == null)
                {
                    Description = string.Empty;
                    AddtionalDescription = string.Empty;
                    return;
                }

                string addtion;
                // The first formatted string becomes the main text and the out string the
                // additional text.
                var result = FloatValue.FormateValue(Value, Row.Unit, out addtion);
                Description = result[0];
                AddtionalDescription = addtion;
            }
        }
    }
}
