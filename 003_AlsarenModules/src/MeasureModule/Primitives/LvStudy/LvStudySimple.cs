/*
 * Computes left-ventricle volumes, diameter indexes and fractional shortening from the lengths of
 * two drawn straight lines. Line1 is used for the diastolic values and Line2 for the systolic
 * ones. The nested calculator reads each line's geometry length and applies either the Cube or the
 * Teichholz formula, depending on the working formula key. Each override falls back to the base
 * calculator's result when a line or its geometry is missing. The two factories check the meta's
 * base type, build the item and attach the calculator. MovablePointsInfo is a small holder of
 * three integers that default to -1.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    class LvStudySimple : TwoStraightLine
    {
        /// <summary>
        /// Only CubeKey is compared against WorkingFormular, so any other working formula, Teich
        /// included, takes the Teichholz branch.
        /// </summary>
        internal static string CubeKey = "Cube";
        internal static string TeichKey = "Teich";
        public LvStudySimple(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent)
        {
        }

        internal class LvStudySimpleCal : LvStudyExBaseCal<LvStudySimple>
        {
            /// <summary>
            /// These keys are the formula choices offered by this calculator.
            /// </summary>
            protected internal override string[] SupportedFormulars
            {
                get { return new string[] { CubeKey, TeichKey }; }
            }

            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new string[]
                    {
                        "LV Study", "LVEDV", "LVESV", "SV", "EF", "CO", "SI", "CI", "LVIDd Index", "LVIDs Index",
                        "%FS"
                    };
                }
            }

            internal LvStudySimpleCal(LvStudySimple item)
                : base(item)
            {
            }

            internal LvStudySimpleCal()
            {
            }

            /// <summary>
            /// Volume at end-diastole from Line1's length; with WorkingFormular "Teich", a Line1
            /// length of 50 is passed to EDV_Teichholz(50) and the result is rounded.
            /// </summary>
            protected override float Lvedv()
            {
                if (RefItem != null && RefItem.Line1 != null && RefItem.Line1.GeoFeature != null)
                {
                    float line1Length = (float) RefItem.Line1.GeoFeature.Length;
                    // The static string.Equals is an ordinal, case-sensitive comparison, so a key
                    // that differs only in case selects Teichholz.
                    var isCubeFormular = string.Equals(WorkingFormular, CubeKey);
                    return RoundValue(isCubeFormular
                        ? CardiacFormulas.EDV_Cube(line1Length)
                        : CardiacFormulas.EDV_Teichholz(line1Length));
                }
                return base.Lvedv();
            }

            /// <summary>
            /// Same as Lvedv, but uses Line2 and the end-systolic Cube or Teichholz formula.
            /// </summary>
            protected override float Lvesv()
            {
                if (RefItem != null && RefItem.Line2 != null && RefItem.Line2.GeoFeature != null)
                {
                    float line2Length = (float) RefItem.Line2.GeoFeature.Length;
                    var isCubeFormular = string.Equals(WorkingFormular, CubeKey);
                    return RoundValue(isCubeFormular
                        ? CardiacFormulas.ESV_Cube(line2Length)
                        : CardiacFormulas.ESV_Teichholz(line2Length));
                }
                return base.Lvesv();
            }

            protected override float LVIDdIndex()
            {
                if (RefItem != null && RefItem.Line1 != null && RefItem.Line1.GeoFeature != null)
                {
                    // BSA is read from the current exam settings on every call, so a changed body
                    // surface area takes effect at the next calculation.
                    float curBSA = ServiceManager.Instance.GetService<IMeasureService>().Settings.GetCurrentExamBSA();
                    return RoundValue(CardiacFormulas.LVIDdIndex((float) RefItem.Line1.GeoFeature.Length, curBSA));
                }
                return base.LVIDdIndex();
            }

            /// <summary>
            /// Systolic counterpart of LVIDdIndex, dividing Line2's length by the current exam BSA
            /// through the formula.
            /// </summary>
            protected override float LVIDsIndex()
            {
                if (RefItem != null && RefItem.Line2 != null && RefItem.Line2.GeoFeature != null)
                {
                    float curBSA = ServiceManager.Instance.GetService<IMeasureService>().Settings.GetCurrentExamBSA();
                    return RoundValue(CardiacFormulas.LVIDsIndex((float) RefItem.Line2.GeoFeature.Length, curBSA));
                }
                return base.LVIDsIndex();
            }

            /// <summary>
            /// Needs both lines; Line1 is passed as the diastolic dimension and Line2 as the
            /// systolic one, in that order.
            /// </summary>
            protected override float Fs()
            {
                if (RefItem != null && RefItem.Line2 != null && RefItem.Line2.GeoFeature != null &&
                    RefItem.Line1 != null && RefItem.Line1.GeoFeature != null)
                {
                    return RoundValue(CardiacFormulas.PercentFS((float) RefItem.Line1.GeoFeature.Length,
                        (float) RefItem.Line2.GeoFeature.Length));
                }
                return base.Fs();
            }
        }

        /// <summary>
        /// Throws ArgumentException when the meta's base type is not LvSimpleTissue; a null meta
        /// fails on the BaseType access instead. Both factories build the same item and calculator
        /// and differ only in the base type they accept.
        /// </summary>
        internal static LvStudySimple CreateLvSimpleTissue(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.LvSimpleTissue)
            {
                throw new ArgumentException();
            }
            var lvStudySimple = new LvStudySimple(meta, parent);
            lvStudySimple.Calculator = new LvStudySimpleCal(lvStudySimple);
            return lvStudySimple;
        }

        internal static LvStudySimple CreateLvSimpleTissueTm(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.LvSimpleTissueTm)
            {
                throw new ArgumentException();
            }
            var lvStudySimple = new LvStudySimple(meta, parent);
            lvStudySimple.Calculator = new LvStudySimpleCal(lvStudySimple);
            return lvStudySimple;
        }
    }

    /// <summary>
    /// Holds an index plus start and end positions; the parameterless constructor sets all three to
    /// -1, and only code in this assembly can change them afterwards.
    /// </summary>
    public class MovablePointsInfo
    {
        public MovablePointsInfo()
        {
            Index = -1;
            Start = -1;
            End = -1;
        }

        public MovablePointsInfo(int index, int start, int end)
        {
            Index = index;
            Start = start;
            End = end;
        }

        public int Index { get; internal set; }

        public int Start { get; internal set; }

        public int End { get; internal set; }
    }
}
