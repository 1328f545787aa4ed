/*
 * Heart rate item built from one time line and a selectable heart-cycle count. The count is a
 * float parameter whose option list and initial value come from the meta, with built-in defaults
 * as fallback. Changing the count recalculates this item first and then its parent. The calculator
 * reads the measured time and the truncated count, then writes the HR value and the count itself.
 */
using System;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.MeasureModule.Calculators;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class HeartRate : ProtocolItem
    {
        internal static readonly string TimeKey = "Time";
        internal static readonly string HeartCycleKey = "Heart Cycle";
        internal static readonly string HeartCycleMetaKey = "HeartCycleMeta";
        private static string HeartCycleMeta = "[1 2 3 4 5]";
        private static string HeartCycleDefaultValue = "1";
        public StraightLine Time { get; private set; }
        public FloatParameter HeartCycle { get; private set; }

        public HeartRate(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            // The Time child is added only when the meta child creates a StraightLine; otherwise
            // Time stays null.
            Time = meta.ChildItems[TimeKey].CreateItem(this) as StraightLine;
            if (Time != null)
            {
                ChildItems.Add(Time);
            }
            string otherMeta;
            // The meta's HeartCycleMeta and Heart Cycle arguments replace the built-in option list
            // and the default of 1 when they are present and non-empty.
            if (!meta.TryGetArgValue(HeartCycleMetaKey, out otherMeta) || string.IsNullOrEmpty(otherMeta))
            {
                otherMeta = HeartCycleMeta;
            }
            string value;
            if (!meta.TryGetArgValue(HeartCycleKey, out value) || string.IsNullOrEmpty(value))
            {
                value = HeartCycleDefaultValue;
            }
            HeartCycle = MeasureItem.CreateArrayFloatParam(HeartCycleKey, otherMeta, value);
            HeartCycle.ValueChanged += new EventHandler(OnHeartCycleChanged);
        }

        private void OnHeartCycleChanged(object sender, EventArgs e)
        {
            if (Calculator != null)
            {
                Calculator.Calculate();
            }
            // The parent's calculator runs after this item's values have been rewritten.
            if (Parent != null && Parent.Calculator != null)
            {
                Parent.Calculator.Calculate();
            }
        }

        internal static HeartRate Create(ItemMeta meta, IMeasureItem parent)
        {
            // A null meta or a base type other than Hr is rejected with an ArgumentException.
            if (meta == null || meta.BaseType != MeasureTypes.Hr)
            {
                throw new ArgumentException();
            }
            HeartRate itemCreated = new HeartRate(meta, parent);
            itemCreated.Calculator = new HeartRateCalculator(itemCreated);
            return itemCreated;
        }

        internal class HeartRateCalculator : Calculator<HeartRate>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new string[] { "HR", HeartCycleKey };
                }
            }

            public HeartRateCalculator(HeartRate item)
                : base(item)
            { }

            internal HeartRateCalculator()
            { }

            protected override void OnCalculate()
            {
                // Both this item's feature and a measured time feature are required. Without
                // either, Clear is never reached and the earlier values stay.
                if (RefItem.Feature != null && RefItem.Time.Feature != null)
                {
                    RefItem.Feature.Values.Clear();
                    double parametedTime = 0;
                    // The cycle count is truncated to an int; for example, 2.9 becomes 2.
                    int part = (int)(RefItem.HeartCycle.Value);
                    Unit unit = Unit.HeartRate;
                    FloatValue time = RefItem.Time.Feature.Value as FloatValue;
                    // A time value that is not a FloatValue leaves the time at 0, and HR is still
                    // computed and written from it.
                    if (time != null)
                    {
                        parametedTime = time.Value;
                    }

                    double hr = GeneralFormulas.HR(part, parametedTime);
                    foreach (OutputItem item in Outputs)
                    {
                        if (String.Equals(item.Name, "HR"))
                        {
                            RefItem.Feature.UpdateValue(item, RoundValue(hr), unit, true);
                        }
                        else if (String.Equals(item.Name, HeartRate.HeartCycleKey))
                        {
                            // The cycle count is written as an output too, with Unit.Order, so the
                            // count used appears alongside HR.
                            RefItem.Feature.UpdateValue(item, part, Unit.Order, true);
                        }
                    }
                }
            }
        }
    }
}
