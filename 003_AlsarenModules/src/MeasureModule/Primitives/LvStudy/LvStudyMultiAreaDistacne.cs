/*
 * Left-ventricle study item that adds two apical four-chamber area children to the single-plane
 * item and computes EDV and ESV from two areas and a length per phase. The constructor builds the
 * children from the meta's child entries and keeps each one only if it is an AreaPerimeter. Create
 * checks the meta's base type and attaches LvMultiAreaDistacneCal. That calculator overrides only
 * Lvedv and Lvesv, so LVIDd Index, LVIDs Index and %FS keep the NaN defaults. SV, EF, SI, CO and
 * CI follow from the two volumes in LvStudyExBaseCal.
 */
using System;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    public class LvStudyMultiAreaDistacne:LvStudySinglePlane
    {
        #region Constants
        /// <summary>
        /// Keys that select the child metas for the diastolic and systolic four-chamber areas in
        /// meta.ChildItems.
        /// </summary>
        internal static readonly string A4cLvAdKey = "A4C LVAd";
        internal static readonly string A4cLvAsKey = "A4C LVAs";
        #endregion

        /// <summary>
        /// Set by the constructor. It is null if the created child is not an AreaPerimeter.
        /// </summary>
        internal AreaPerimeter A4cLvAd { get; private set; }

        internal AreaPerimeter A4cLvAs { get; private set; }

        internal LvStudyMultiAreaDistacne(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent)
        {
            // The as-cast yields null for any other item type. Such a child is then neither stored
            // in ChildItems nor used.
            A4cLvAd = meta.ChildItems[A4cLvAdKey].CreateItem(this) as AreaPerimeter;
            if (A4cLvAd != null)
            {
                this.ChildItems.Add(A4cLvAd);
            }

            A4cLvAs = meta.ChildItems[A4cLvAsKey].CreateItem(this) as AreaPerimeter;
            if (A4cLvAs != null)
            {
                this.ChildItems.Add(A4cLvAs);
            }
        }

        #region Creator
        internal static LvStudyMultiAreaDistacne Create(ItemMeta meta, IMeasureItem parent)
        {
            // A null meta, or a meta of any other base type, is rejected with an ArgumentException
            // that carries no message.
            if (meta == null || meta.BaseType != MeasureTypes.LvMultiAreaDistacne)
            {
                throw new ArgumentException();
            }

            var item = new LvStudyMultiAreaDistacne(meta, parent);
            item.Calculator = new LvMultiAreaDistacneCal(item);

            return item;
        }
        #endregion

        #region Calculator
        internal class LvMultiAreaDistacneCal : LvStudyExBaseCal<LvStudyMultiAreaDistacne>
        {
            internal LvMultiAreaDistacneCal(LvStudyMultiAreaDistacne item)
                : base(item)
            {
            }

            internal LvMultiAreaDistacneCal()
            {

            }

            /// <summary>
            /// Reads the "Area" value of LvAd, the geometric length of LvLd and the "Area" value of
            /// A4cLvAd. It returns a rounded volume only when all three are available; otherwise
            /// the result stays NaN.
            /// </summary>
            protected override float Lvedv()
            {
                var r = float.NaN;
                if (this.RefItem.LvAd.Feature != null && this.RefItem.LvLd.Feature != null)
                {
                    ValueBase aValue;
                    // TryGetValue leaves aValue null when "Area" is missing. That value, or one
                    // that is not a FloatValue, leaves a as NaN.
                    this.RefItem.LvAd.Feature.Values.TryGetValue("Area", out aValue);
                    var a = float.NaN;
                    if (aValue != null)
                    {
                        var aFormulaValue = aValue as FloatValue;
                        if (aFormulaValue != null)
                        {
                            a = aFormulaValue.Value;
                        }
                    }
                    var ldFeature = this.RefItem.LvLd.GeoFeature;
                    var ld = float.NaN;
                    if (ldFeature != null)
                    {
                        // The length comes from LvLd's geometry, not from a stored value, and is
                        // narrowed to float.
                        ld = (float)ldFeature.Length;
                    }

                    var ad = float.NaN;
                    var adFeature = this.RefItem.A4cLvAd.Feature;
                    if (adFeature != null)
                    {
                        ValueBase adValue;
                        adFeature.Values.TryGetValue("Area", out adValue);
                        if (adValue != null)
                        {
                            var adFormulaValue = adValue as FloatValue;
                            if (adFormulaValue != null)
                            {
                                ad = adFormulaValue.Value;
                            }
                        }
                    }

                    // Every input must be a number; if any one is NaN, r stays NaN, and so do the
                    // outputs derived from EDV.
                    if (!float.IsNaN(a) && !float.IsNaN(ld) && !float.IsNaN(ad))
                    {
                        // Arguments go in the order LvAd area, A4C diastolic area, then length.
                        // The result is rounded here and rounded again when LvStudyExBaseCal
                        // writes it.
                        r = RoundValue(CardiacFormulas.LvMultiAreaDistacneVolume(a, ad, ld));
                    }
                }
                return r;
            }

            /// <summary>
            /// Mirrors Lvedv for end-systole, using LvAs, LvLs and A4cLvAs with the same NaN rules.
            /// </summary>
            protected override float Lvesv()
            {
                var r = float.NaN;
                if (this.RefItem.LvAs.Feature != null && this.RefItem.LvLs.Feature != null)
                {
                    ValueBase aValue;
                    this.RefItem.LvAs.Feature.Values.TryGetValue("Area", out aValue);
                    var a = float.NaN;
                    if (aValue != null)
                    {
                        var aFormulaValue = aValue as FloatValue;
                        if (aFormulaValue != null)
                        {
                            a = aFormulaValue.Value;
                        }
                    }
                    var lsFeature = this.RefItem.LvLs.GeoFeature;
                    var ls = float.NaN;
                    if (lsFeature != null)
                    {
                        ls = (float)lsFeature.Length;
                    }

                    var aS = float.NaN;
                    var asFeature = this.RefItem.A4cLvAs.Feature;
                    if (asFeature != null)
                    {
                        ValueBase asValue;
                        asFeature.Values.TryGetValue("Area", out asValue);
                        if (asValue != null)
                        {
                            var asFormulaValue = asValue as FloatValue;
                            if (asFormulaValue != null)
                            {
                                aS = asFormulaValue.Value;
                            }
                        }
                    }

                    if (!float.IsNaN(a) && !float.IsNaN(ls) && !float.IsNaN(aS))
                    {
                        // Uses the same volume formula and argument order as Lvedv, with the
                        // systolic area, A4C systolic area and length.
                        r = RoundValue(CardiacFormulas.LvMultiAreaDistacneVolume(a, aS, ls));
                    }
                }
                return r;
            }
        }
        #endregion
    }
}
