/*
 * Defines a protocol item holding two manual traces, one for the intima and one for the vessel
 * wall, created from the meta's child entries under those keys. Its calculator has no outputs of
 * its own and hands each calculation to the parent item's calculator.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class TwoManualTrace : ProtocolItem
    {
        internal static readonly string IntimaKey = "Intima";
        internal static readonly string VesselWallKey = "Vessel Wall";

        public ManualTrace IntimaTrace { get; private set; }

        public ManualTrace VesselWallTrace { get; private set; }

        internal TwoManualTrace(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            IntimaTrace = meta.ChildItems[IntimaKey].CreateItem(this) as ManualTrace;
            VesselWallTrace = meta.ChildItems[VesselWallKey].CreateItem(this) as ManualTrace;
            ChildItems.Add(IntimaTrace);
            ChildItems.Add(VesselWallTrace);
        }

        /// <summary>
        /// Throws ArgumentException for a meta whose BaseType is not TwoManualTrace, then attaches
        /// the calculator.
        /// </summary>
        internal static TwoManualTrace Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta != null)
            {
                if (meta.BaseType != MeasureTypes.TwoManualTrace)
                {
                    throw new ArgumentException();
                }
            }
            var twoManualTrace = new TwoManualTrace(meta, parent);
            twoManualTrace.Calculator = new TwoManualTraceCal(twoManualTrace);
            return twoManualTrace;
        }

        internal class TwoManualTraceCal : Calculator<TwoManualTrace>
        {
            protected internal override string[] SupportedOutputKeys
            {
                // Empty, since this item's results are computed by the parent's calculator.
                get { return new string[] { }; }
            }

            public TwoManualTraceCal(TwoManualTrace item)
                : base(item)
            {
            }

            public TwoManualTraceCal()
            {
            }

            /// <summary>
            /// Recalculating this item recalculates its parent, so the parent must exist and have a
            /// calculator.
            /// </summary>
            protected override void OnCalculate()
            {
                RefItem.Parent.Calculator.Calculate();
            }
        }
    }
}
