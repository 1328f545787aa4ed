/*
 * Defines a single-plane left-ventricle study that derives end-diastolic and end-systolic volumes
 * from one area and one length per phase. The item creates four children from its meta: an area
 * item and a straight line for each phase. Its calculator feeds each area and length pair into
 * CardiacFormulas.LvSinglePlaneVolume through the Lvedv and Lvesv overrides of LvStudyExBaseCal.
 * Each override yields NaN when either of its inputs is missing.
 */
using System;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Calculators;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    public class LvStudySinglePlane : ProtocolItem
    {
        internal static readonly string LvAdKey = "LVAd";
        internal static readonly string LvLdKey = "LVLd";
        internal static readonly string LvAsKey = "LVAs";
        internal static readonly string LvLsKey = "LVLs";

        internal Primitives.MultiMethod.AreaPerimeter LvAd { get; private set; }
        internal StraightLine LvLd { get; private set; }
        internal Primitives.MultiMethod.AreaPerimeter LvAs { get; private set; }
        internal StraightLine LvLs { get; private set; }

        internal LvStudySinglePlane(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            // Each child is added to ChildItems on its own when its cast succeeds. A missing or
            // mistyped child does not block the others, unlike the all-or-nothing rule in LvStudy.
            LvAd = meta.ChildItems[LvAdKey].CreateItem(this) as Primitives.MultiMethod.AreaPerimeter;
            if (LvAd != null)
            {
                ChildItems.Add(LvAd);
            }

            LvLd = meta.ChildItems[LvLdKey].CreateItem(this) as StraightLine;
            if (LvLd != null)
            {
                ChildItems.Add(LvLd);
            }

            LvAs = meta.ChildItems[LvAsKey].CreateItem(this) as Primitives.MultiMethod.AreaPerimeter;
            if (LvAs != null)
            {
                ChildItems.Add(LvAs);
            }

            LvLs = meta.ChildItems[LvLsKey].CreateItem(this) as StraightLine;
            if (LvLs != null)
            {
                ChildItems.Add(LvLs);
            }
        }

        internal static LvStudySinglePlane Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.LvSinglePlane)
            {
                throw new ArgumentException();
            }

            var study = new LvStudySinglePlane(meta, parent);
            study.Calculator = new LvSinglePlaneCal(study);
            return study;
        }

        internal class LvSinglePlaneCal : LvStudyExBaseCal<LvStudySinglePlane>
        {
            internal LvSinglePlaneCal(LvStudySinglePlane item)
                : base(item)
            {
            }

            internal LvSinglePlaneCal()
            {
            }

            /// <summary>
            /// End-diastolic volume. The area comes from the diastolic area item's "Area" float
            /// value, and the length comes from the diastolic line's geometry.
            /// </summary>
            protected override float Lvedv()
            {
                float ret = float.NaN;
                if (RefItem.LvAd != null && RefItem.LvLd != null &&
                    RefItem.LvAd.Feature != null && RefItem.LvLd.Feature != null)
                {
                    var fea = RefItem.LvAd.Feature;
                    ValueBase area = null;
                    // TryGetValue leaves area null when the key is absent. A value that is not a
                    // FloatValue also leaves a as NaN.
                    fea.Values.TryGetValue("Area", out area);
                    var a = float.NaN;
                    if (area != null)
                    {
                        var val = area as FloatValue;
                        if (val != null)
                        {
                            a = val.Value;
                        }
                    }

                    var fea2 = RefItem.LvLd.GeoFeature;
                    var l = float.NaN;
                    if (fea2 != null)
                    {
                        l = (float)fea2.Length;
                    }

                    // Both inputs must be numbers; otherwise NaN is returned. The formula's extra
                    // out value is discarded, and only the volume is rounded.
                    if (!(float.IsNaN(a) || float.IsNaN(l)))
                    {
                        double temp = double.NaN;
                        ret = RoundValue(CardiacFormulas.LvSinglePlaneVolume(a, l, out temp));
                    }
                }
                return ret;
            }

            /// <summary>
            /// Same steps as Lvedv, using the systolic area and length, so a change to one method
            /// should be matched in the other.
            /// </summary>
            protected override float Lvesv()
            {
                float ret = float.NaN;
                if (RefItem.LvAs != null && RefItem.LvLs != null &&
                    RefItem.LvAs.Feature != null && RefItem.LvLs.Feature != null)
                {
                    var fea = RefItem.LvAs.Feature;
                    ValueBase area = null;
                    fea.Values.TryGetValue("Area", out area);
                    var a = float.NaN;
                    if (area != null)
                    {
                        var val = area as FloatValue;
                        if (val != null)
                        {
                            a = val.Value;
                        }
                    }

                    var fea2 = RefItem.LvLs.GeoFeature;
                    var l = float.NaN;
                    if (fea2 != null)
                    {
                        l = (float)fea2.Length;
                    }

                    if (!(float.IsNaN(a) || float.IsNaN(l)))
                    {
                        double temp = double.NaN;
                        ret = RoundValue(CardiacFormulas.LvSinglePlaneVolume(a, l, out temp));
                    }
                }
                return ret;
            }
        }
    }
}
