/*
 * Represents one measured value across the worksheet columns, with a float or string value cell in
 * each column. OnUpdate derives Average, Min, Max and First from the cells of the working columns
 * and caches all four. Result exposes the one selected by FeatureNode.Statistic and raises
 * ResultValueChanged when it changes. Setting Unit is limited to units convertible from the
 * starting unit. A new Unit re-formats the float cells and recomputes the results before
 * UnitChanged is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    public class ValueRow : WorkSheetRow
    {
        public event EventHandler ResultValueChanged;
        public event EventHandler UnitChanged;

        internal ValueRow(FeatureNode featureNode, FeatureRow parentRow, String rowId, String valueName, String description, Unit unit, string briefDesc = null)
            : base(featureNode, parentRow, rowId, description, briefDesc)
        {   
            // A value row must sit under a feature row, and its Level equals the parent's rather
            // than being one deeper.
            if (Parent == null)
            {
                throw new ArgumentNullException("parentRow");
            }

            Level = Parent.Level;

            // All four statistic slots exist from the start, so lookups by these keys never throw;
            // any other Statistic would throw KeyNotFoundException.
            _results = new Dictionary<StatisticEnum, ValueBase>
                          {
                             {StatisticEnum.Average, null},
                             {StatisticEnum.Min, null}, 
                             {StatisticEnum.Max, null},
                             {StatisticEnum.First, null}, 
                          };
            ValueName = valueName;
            _availableUnits = new NotificationList<Unit>(null);
            _unit = unit;
            // The starting unit fixes the list of units that Unit can later be set to.
            var units = _unit.GetConvertibleUnits();
            _availableUnits.AddRange(units);
        }

        internal static readonly String TypeName = "ValueRow";

        private readonly Dictionary<StatisticEnum, ValueBase> _results;

        private ValueBase _result;

        private readonly NotificationList<Unit> _availableUnits;

        private Unit _unit;

        public Unit Unit
        {
            get { return _unit; }
            set
            {
                // The current unit, or a unit outside AvailableUnits, is ignored and raises no
                // event.
                if (_unit != value && _availableUnits.Contains(value))
                {
                    _unit = value;
                    OnUnitChanged();
                }
            }
        }

        public IReadableList<Unit> AvailableUnits
        {
            get { return _availableUnits; }
        }

        public ValueBase Result
        {
            get { return _result; }
            private set
            {
                // Average is a new object on every recompute that has results, so with that
                // statistic the event fires after each such recompute.
                if (_result != value)
                {
                    _result = value;
                    OnResultValueChanged();
                }
            }
        }

        public bool IsPrimaryValueRow
        {
            // True for the parent's first value row, and also when this row is absent from the
            // parent's list, since IndexOf then returns -1.
            get { return Parent.ChildValueRows.IndexOf(this) <= 0; }
        }

        public String ValueName
        {
            get;
            private set;
        }

        private void OnResultValueChanged()
        {
            var handler = ResultValueChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected override void OnUpdate()
        {
            var valueCells = new List<ValueBase>();
            var floatValueCells = new List<FloatValue>();

            // Only working columns count; columns with no cell or a null cell are skipped.
            foreach (WorkSheetColumn column in FeatureNode.Columns.Where(x => x.IsWorking))
            {
                IWorkSheetCell existingCell;
                if (Cells.TryGetValue(column, out existingCell))
                {
                    if (existingCell != null)
                    {
                        var floatValueCell = existingCell as FloatValueCell;
                        if (floatValueCell != null)
                        {
                            floatValueCells.Add(floatValueCell.Value);
                            valueCells.Add(floatValueCell.Value);
                        }

                        var stringValueCell = existingCell as StringValueCell;
                        if (stringValueCell != null)
                        {
                            valueCells.Add(stringValueCell.Value);
                        }
                    }
                }
            }

            // If any collected value is not a float, the numeric list is emptied, so a row mixing
            // strings and floats gets null Average, Min and Max.
            if (floatValueCells.Count != valueCells.Count)
            {
                floatValueCells.Clear();
            }

            var converteds = new List<float>();
            FloatValue minValueCell = null;
            FloatValue maxValueCell = null;
            var min = float.MaxValue;
            var max = float.MinValue;
            FetalGrowthIndex fetalGrowthIndex = null;
            foreach (var cell in floatValueCells)
            {
                float convertedValue;
                // NaN values, and values that cannot be converted to the row's Unit, are left out
                // of every numeric result.
                if (cell.IsNaN || !UnitExtension.TryConvertUnit(cell.Value, cell.Unit, Unit, out convertedValue)) continue;
                converteds.Add(convertedValue);

                // The comparisons are strict, so ties keep the earlier column's value. Example
                // with 2, 9, 4 already in the row's unit: min 2, max 9, average 5.
                if (convertedValue < min)
                {
                    min = convertedValue;
                    minValueCell = cell;
                }
                if (convertedValue > max)
                {
                    max = convertedValue;
                    maxValueCell = cell;
                }
                // The fetal growth index of the last float value that has one is cloned onto the
                // average.
                if (cell.FetalGrowthIndex != null)
                {
                    fetalGrowthIndex = cell.FetalGrowthIndex;
                }
            }

            if (converteds.Count > 0 && minValueCell != null && maxValueCell != null)
            {
                var average = converteds.Average(x => x);
                var averageValueCell = new FloatValue(Name) { Description = Description, Value = average, Unit = Unit };
                if (fetalGrowthIndex != null)
                {
                    averageValueCell.FetalGrowthIndex = fetalGrowthIndex.Clone(averageValueCell);
                }
                _results[StatisticEnum.Average] = averageValueCell;

                // Min and Max are clones of the original values with TargetUnit set, while Average
                // is a new value already expressed in the row's Unit.
                minValueCell = minValueCell.Clone() as FloatValue;
                minValueCell.TargetUnit = Unit;
                maxValueCell = maxValueCell.Clone() as FloatValue;
                maxValueCell.TargetUnit = Unit;
                _results[StatisticEnum.Min] = minValueCell;
                _results[StatisticEnum.Max] = maxValueCell;
            }
            else
            {
                _results[StatisticEnum.Average] = null;
                _results[StatisticEnum.Min] = null;
                _results[StatisticEnum.Max] = null;
            }

            // The First slot receives a clone of the last collected value, float or string, in
            // FeatureNode.Columns order.
            var firstCell = valueCells.LastOrDefault();
            _results[StatisticEnum.First] = firstCell != null ? firstCell.Clone() : null;

            Result = _results[FeatureNode.Statistic];
        }

        /// <summary>
        /// Float cells are refreshed first so their text uses the new unit. OnUpdate is then called
        /// directly, so it recomputes even while updates are paused.
        /// </summary>
        private void OnUnitChanged()
        {
            foreach (var cellPair in Cells)
            {
                var floatValueCell = cellPair.Value as FloatValueCell;
                if (floatValueCell != null)
                {
                    floatValueCell.Refresh();
                }
            }
            OnUpdate();
            var handler = UnitChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Switches Result to the cached slot for the new statistic without recomputing.
        /// </summary>
        internal override void OnStatisticChanged()
        {
            Result = _results[FeatureNode.Statistic];
        }

        /// <summary>
        /// TypeName, ValueName and Unit are what WorkSheetRow.Deserialize reads back to rebuild a
        /// ValueRow.
        /// </summary>
        internal override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var node = base.Serialize(xmlDoc);
            if (node != null)
            {
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ValueName", ValueName));
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Unit", Unit));
            }
            return node;
        }
    }
}
