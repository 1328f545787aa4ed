/*
 * Builds a protocol measurement item that owns two DepthToBaseLine children, taken from the meta's
 * "BNR" and "BNS" child entries, and derives one "BND" output from them. CreateBnd is the entry
 * point: it checks the meta type, constructs the item (which creates the children) and attaches a
 * SubtractTowDepthCal calculator. On calculation both child values are converted to centimetres
 * and passed to UrologyFormulas.BND. On deactivation, an unfinished item whose children drew no
 * geometry removes its own top-level feature.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Formulas;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    class Bnd : ProtocolItem
    {
        public DepthToBaseLine BNR { get;private set; }
        public DepthToBaseLine BNS { get; private set; }

        /// <summary>
        /// The children are registered in ChildItems only when both casts succeed; if either child
        /// meta creates another type, that property stays null and neither child is added.
        /// </summary>
        internal Bnd(ItemMeta meta,IMeasureItem parent) : base(meta, false, parent) 
        {
            BNR = meta.ChildItems["BNR"].CreateItem(this) as DepthToBaseLine;
            BNS = meta.ChildItems["BNS"].CreateItem(this) as DepthToBaseLine;
            if(BNR!=null && BNS!=null)
            {
                ChildItems.Add(BNR);
                ChildItems.Add(BNS);
            }
        }

        protected internal override void OnDeActivate()
        {
            // Cleanup applies only to an item that is not Finished and where neither child has
            // drawn a geometry; a feature with a parent is left alone.
            if (State != ItemStates.Finished && BNR.Depth.GeoFeature == null && BNS.Depth.GeoFeature == null)
            {
                if (Feature != null && Feature.Parent == null)
                {
                    ServiceManager.Instance.GetService<IMeasureService>().DeleteTopFeature(Feature);
                    UnExecute(UnExecuteAction.AllSteps);
                }
            }
            base.OnDeActivate();
        }

        internal static Bnd CreateBnd(ItemMeta meta, IMeasureItem parent)
        {
            // Rejects a null meta or one whose BaseType is not MeasureTypes.Bnd with an
            // ArgumentException.
            if (meta == null || meta.BaseType != MeasureTypes.Bnd) throw new ArgumentException();
            var bnd = new Bnd(meta, parent);
            bnd.Calculator = new SubtractTowDepthCal(bnd);
            return bnd;
        }

        internal class SubtractTowDepthCal : Calculator<Bnd>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { "BND" };
                }
            }

            public SubtractTowDepthCal(Bnd item)
                : base(item)
            {
            }

            public SubtractTowDepthCal() { }

            /// <summary>
            /// Nothing is written when the item has no feature yet.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    // The result stays NaN when either child lacks a feature, holds a value that
                    // is not a FloatValue, or has a unit that cannot convert to centimetres; the
                    // NaN is still written, so a stale value is overwritten.
                    float result = float.NaN;
                    if (RefItem.BNR.Feature != null && RefItem.BNS.Feature != null)
                    {
                        var bnr = RefItem.BNR.Feature.Value as Results.FloatValue;
                        var bns = RefItem.BNS.Feature.Value as Results.FloatValue;
                        float bnrValue;
                        float bnsValue;
                        if (bnr != null && UnitExtension.TryConvertUnit(bnr.Value, bnr.Unit, Unit.CM,out bnrValue) &&
                            bns !=null && UnitExtension.TryConvertUnit(bns.Value,bns.Unit,Unit.CM,out bnsValue))
                        {
                            result = UrologyFormulas.BND(bnrValue, bnsValue);
                        }
                    }
                    RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(result), Unit.CM, true);
                }
            }
        }
    }
}
