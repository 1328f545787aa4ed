/*
 * Binds one ValueBase to a worksheet cell. While the two are bound, each Updated event of the
 * value re-formats the cell text and asks the owning ValueRow to recompute its results.
 * OnDeActivate detaches the handler, so a replaced or removed cell stops driving the row.
 */
using System;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    internal abstract class ValueCell<T> : WorkSheetCell<ValueRow> where T : ValueBase
    {
        private T _value;

        protected ValueCell(WorkSheetColumn column, ValueRow row, T value)
            : base(column, row)
        {
            // A null value is rejected, so every constructed cell has a value.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            Value = value;
        }

        internal T Value
        {
            get { return _value; }
            private set
            {
                if (_value != value)
                {
                    if (_value != null)
                    {
                        _value.Updated -= OnValueUpdated;
                    }
                    _value = value;
                    if (_value != null)
                    {
                        _value.Updated += OnValueUpdated;
                    }
                    // Runs the handler at once, so a new cell gets its text and triggers a row
                    // update without waiting for the value's first Updated event.
                    OnValueUpdated(_value, EventArgs.Empty);
                }
            }
        }

        private void OnValueUpdated(object sender, EventArgs e)
        {
            // Row.Update returns early while this row or an ancestor has updates paused.
            Refresh();
            Row.Update();
        }

        protected override void OnDeActivate()
        {
            if (_value != null)
            {
                _value.Updated -= OnValueUpdated;
            }
        }

        internal void Refresh()
        {
            OnRefresh();
        }

        protected virtual void OnRefresh()
        {
            using (LockOnUpdating())
            {
                if (Value == null)
                {
                    Description = string.Empty;
                    AddtionalDescription = string.Empty;
                    return;
                }

                // Shows index 1 of FormatedValues; FloatValueCell overrides this with unit-aware
                // formatting.
                Description = Value.FormatedValues[1];
                AddtionalDescription = string.Empty;
            }
        }
    }
}
