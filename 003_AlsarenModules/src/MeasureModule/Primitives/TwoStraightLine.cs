/*
 * Builds a measurement item from two child straight-line measurements and attaches one of several
 * nested calculators that turn the two lines' values into results. The constructor creates both
 * children from the meta's child entries under the "L1" and "L2" keys and registers them. Each
 * static factory checks the meta's base type first, then assigns a calculator, so a calculator
 * always receives a fully built item as RefItem. Most calculators follow one pattern: when the
 * item's feature exists and both lines have geometric features, they compute from the line values
 * and update the feature; otherwise they write NaN to the primary output. Several factories share
 * a calculator class, so for those the base type only decides which check passes, not what is
 * computed.
 */
using System;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Extensions;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// Exposes Line1 as ParamA and Line2 as ParamB through IParameterAb, so code that works on any
    /// A/B pair can reach the two lines without knowing this type.
    /// </summary>
    internal class TwoStraightLine : ProtocolItem, IParameterAb
    {
        /// <summary>
        /// Keys into meta.ChildItems that the constructor uses to find the first and second line
        /// entries.
        /// </summary>
        internal static readonly string Line1Key = "L1";
        internal static readonly string Line2Key = "L2";
        public StraightLine Line1 { get; private set; }
        public StraightLine Line2 { get; private set; }

        /// <summary>
        /// Explicit interface implementation: ParamA and ParamB are visible only through an
        /// IParameterAb reference and always return the current Line1 and Line2.
        /// </summary>
        IMeasureItem IParameterAb.ParamA
        {
            get { return Line1; }
        }

        IMeasureItem IParameterAb.ParamB
        {
            get { return Line2; }
        }

        /// <summary>
        /// Passes false and the optional parent to the base, then creates each child with this item
        /// as its parent. The as cast leaves Line1 or Line2 null when the created item is not a
        /// StraightLine.
        /// </summary>
        public TwoStraightLine(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            Line1 = meta.ChildItems[Line1Key].CreateItem(this) as StraightLine;
            Line2 = meta.ChildItems[Line2Key].CreateItem(this) as StraightLine;

            // Line1 is added before Line2, so the first child in ChildItems is always the "L1"
            // line and the second the "L2" line.
            ChildItems.Add(Line1);
            ChildItems.Add(Line2);
        }

        /// <summary>
        /// Every factory follows the same order: reject a mismatched base type with an
        /// ArgumentException before anything is built, construct the item, then set Calculator.
        /// Swapping the last two steps would hand the calculator an item that does not exist yet.
        /// </summary>
        internal static TwoStraightLine CreateAreaPerimeter(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.AreaPerimeterTwoDistance)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new AreaPerimeterCal(result);
            return result;

        }

        internal static TwoStraightLine CreateVolume(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.VolumeTwoDistance)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new VolumeCal(result);
            return result;
        }

        internal static TwoStraightLine CreateStenosisTwoDistance(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.StenosisTwoDistance)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new StenosisCal(result);
            return result;
        }

        internal static TwoStraightLine CreateStenosisTwoVerticalDistance(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.StenosisTwoVerticalDistance)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new StenosisCal(result);
            return result;
        }

        /// <summary>
        /// Accepts three base types, not one; any of them gets the same AbRatioCal.
        /// </summary>
        internal static TwoStraightLine CreateAbRatioDistance(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.AbRatioTwoDistance
                && meta.BaseType != MeasureTypes.OBRatioBPDOFD
                && meta.BaseType != MeasureTypes.OBRatioFLBPD)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new AbRatioCal(result);
            return result;
        }

        internal static TwoStraightLine CreateAbRatioVerticalDistance(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.AbRatioTwoVerticalDistance)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new AbRatioCal(result);
            return result;
        }

        internal static TwoStraightLine CreateAbRatioTimeSpan(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.AbRatioTwoTimeSpan)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new AbRatioCal(result);
            return result;
        }

        internal static TwoStraightLine CreateAbRatioSlope(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.AbRatioTwoSlope)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new AbRatioCal(result);
            return result;
        }

        internal static TwoStraightLine CreateResidualUrine(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.ResidualUrine)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new ResidualUrineCal(result);
            return result;
        }

        internal static TwoStraightLine CreateEfCube(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.EfCube)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new EfCubeCal(result);
            return result;
        }

        internal static TwoStraightLine CreateEfTeich(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.EfTeich)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new EfTeichCal(result);
            return result;
        }

        internal static TwoStraightLine CreateIvsThck(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.IvsThck)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new IvsThckCal(result);
            return result;
        }

        /// <summary>
        /// Pairs this base type with AbRatioCal, the same calculator the ratio factories use.
        /// </summary>
        internal static TwoStraightLine CreateTwoDistanceAverage(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.TwoDistanceAverage)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new AbRatioCal(result);
            return result;
        }

        /// <summary>
        /// Uses TwoDistanceCalBase, which writes a NaN placeholder instead of a value computed from
        /// the lines.
        /// </summary>
        internal static TwoStraightLine CreateTwoDistanceBase(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.TwoDistanceBase)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new TwoDistanceCalBase(result);
            return result;
        }

        /// <summary>
        /// Shares TwoDistanceCalBase with CreateTwoDistanceBase, so both base types compute the
        /// same placeholder result.
        /// </summary>
        internal static TwoStraightLine CreateTwoVerticalDistance(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.TwoVerticalDistance)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new TwoDistanceCalBase(result);
            return result;
        }

        /// <summary>
        /// Pairs the HcBpdOfd base type with HCCalculator, whose only supported output is
        /// "Perimeter".
        /// </summary>
        internal static TwoStraightLine CreateHC(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.HcBpdOfd)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new HCCalculator(result);
            return result;
        }

        internal static TwoStraightLine CreateMVcf(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.MVcf)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new MeanVcfCal(result);
            return result;
        }

        /// <summary>
        /// TeiIndexCal reads its coefficient range from the meta in its constructor, so the meta
        /// arguments must be in place before this factory runs.
        /// </summary>
        internal static TwoStraightLine CreateTeiIndex(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.TeiIndex)
            {
                throw new ArgumentException();
            }

            TwoStraightLine result = new TwoStraightLine(meta, parent);
            result.Calculator = new TeiIndexCal(result);
            return result;
        }

        #region Inner Class

        /// <summary>
        /// Writes "Area" and "Perimeter" outputs from the two line values. Outputs with any other
        /// name are skipped.
        /// </summary>
        internal class AreaPerimeterCal : AreaPerimeterCalBase<TwoStraightLine>
        {
            public AreaPerimeterCal(TwoStraightLine twoStraightLine)
                : base(twoStraightLine) { }

            internal AreaPerimeterCal()
            {
            }

            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    if (RefItem.Line1.GeoFeature != null && RefItem.Line2.GeoFeature != null)
                    {
                        // Earlier results are dropped first, so after this pass the feature holds
                        // only the outputs written in the loop below.
                        RefItem.Feature.Values.Clear();

                        float a = RefItem.Line1.GeoFeature.FloatValue;
                        float b = RefItem.Line2.GeoFeature.FloatValue;

                        // The unit comes from Line1 alone; Line2 is taken to use the same unit.
                        // When YUnit is Unknown, the unit carried by Line1's FloatValue is used
                        // instead, if it has one.
                        Unit calUnit = RefItem.Line1.GeoFeature.YUnit;
                        if (calUnit == Unit.Unknown)
                        {
                            FloatValue floatValue = RefItem.Line1.GeoFeature.Value as FloatValue;
                            if (floatValue != null)
                            {
                                calUnit = floatValue.Unit;
                            }
                        }

                        foreach (OutputItem item in Outputs)
                        {
                            if (string.Equals(item.Name, "Area"))
                            {
                                float value = GeneralFormulas.Area(a, b);

                                // Both outputs are rounded to the primary output's digit count.
                                // The area unit is Centimeter2 only when the lines are in
                                // Centimeter; any other unit yields Unknown rather than a
                                // converted square unit.
                                RefItem.Feature.UpdateValue(item, RoundValue(value, GetResultDigits(PrimaryOutput)), calUnit == Unit.Centimeter ? Unit.Centimeter2 : Unit.Unknown);
                            }
                            else if (string.Equals(item.Name, "Perimeter"))
                            {
                                float value = GeneralFormulas.Perimeter(a, b);

                                RefItem.Feature.UpdateValue(item, RoundValue(value, GetResultDigits(PrimaryOutput)), calUnit);
                            }
                        }
                    }
                    else
                    {
                        // Missing line geometry writes only the primary output, as NaN, with
                        // Centimeter2 when that output is named "Area" and Centimeter otherwise.
                        RefItem.Feature.UpdateValue(PrimaryOutput, float.NaN, string.Equals(PrimaryOutput.Name, "Area") ? Unit.Centimeter2 : Unit.Centimeter);
                    }
                }
            }
        }

        /// <summary>
        /// Computes the HC value from the two lines and stores it under the "Perimeter" output, the
        /// only supported key. It updates that output without clearing other feature values first.
        /// </summary>
        internal class HCCalculator : AreaPerimeterCalBase<TwoStraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "Perimeter" }; }
            }

            public HCCalculator(TwoStraightLine twoStraightLine)
                : base(twoStraightLine) { }

            internal HCCalculator()
            {
            }

            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    if (RefItem.Line1.GeoFeature != null && RefItem.Line2.GeoFeature != null)
                    {
                        float a = RefItem.Line1.GeoFeature.FloatValue;
                        float b = RefItem.Line2.GeoFeature.FloatValue;

                        // Uses the same unit lookup as AreaPerimeterCal: YUnit of Line1, falling
                        // back to its FloatValue unit when YUnit is Unknown.
                        Unit calUnit = RefItem.Line1.GeoFeature.YUnit;
                        if (calUnit == Unit.Unknown)
                        {
                            FloatValue floatValue = RefItem.Line1.GeoFeature.Value as FloatValue;
                            if (floatValue != null)
                            {
                                calUnit = floatValue.Unit;
                            }
                        }

                        foreach (OutputItem item in Outputs)
                        {
                            if (string.Equals(item.Name, "Perimeter"))
                            {
                                float value = ObstetricsFormulas.HC(a, b);

                                RefItem.Feature.UpdateValue(item, RoundValue(value, GetResultDigits(PrimaryOutput)), calUnit);
                            }
                        }
                    }
                    else
                    {
                        RefItem.Feature.UpdateValue(PrimaryOutput, float.NaN, Unit.Centimeter);
                    }
                }
            }
        }

        /// <summary>
        /// Writes "Volume" and "Avg" outputs from the two line values. The feature's values are
        /// cleared before the loop, so only these outputs remain.
        /// </summary>
        internal class VolumeCal : VolumeCalBase<TwoStraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { "Volume", "Avg" }; }
            }
            public VolumeCal(TwoStraightLine twoStraightLine)
                : base(twoStraightLine) { }

            internal VolumeCal() {}

            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    if (RefItem.Line1.GeoFeature != null && RefItem.Line2.GeoFeature != null)
                    {
                        float a = RefItem.Line1.GeoFeature.FloatValue;
                        float b = RefItem.Line2.GeoFeature.FloatValue;

                        // Takes Line1's YUnit directly, without the FloatValue fallback used by
                        // the area calculators, so an Unknown YUnit makes the volume unit Unknown.
                        Unit calUnit = RefItem.Line1.GeoFeature.YUnit;

                        RefItem.Feature.Values.Clear();
                        foreach (OutputItem item in Outputs)
                        {
                            if (string.Equals(item.Name, "Volume"))
                            {
                                float value = GeneralFormulas.Volume(a, b);

                                // Volume is labelled Centimeter3 only when the lines are in
                                // Centimeter; otherwise the unit is Unknown.
                                RefItem.Feature.UpdateValue(item, RoundValue(value, GetResultDigits(PrimaryOutput)), calUnit == Unit.Centimeter ? Unit.Centimeter3 : Unit.Unknown);
                            }
                            else if (string.Equals(item.Name, "Avg"))
                            {
                                // Plain mean of the two values, for example a = 3 and b = 5 give
                                // 4. It keeps the lines' own unit and uses the default RoundValue
                                // overload rather than the primary output's digits.
                                float value = (a + b) / 2;

                                RefItem.Feature.UpdateValue(item, RoundValue(value), calUnit);
                            }
                        }
                    }
                    else
                    {
                        // Without both line geometries only the primary output is written, as NaN
                        // in Centimeter3.
                        RefItem.Feature.UpdateValue(PrimaryOutput, float.NaN, Unit.Centimeter3);
                    }
                }
            }
        }

        /// <summary>
        /// Computes the percentage change from the first line's value to the second's and writes it
        /// as a unitless primary output.
        /// </summary>
        internal class IvsThckCal : Calculator<TwoStraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { "%IVS" }; }
            }

            public IvsThckCal(TwoStraightLine twoStraightLine)
                : base(twoStraightLine) { }

            internal IvsThckCal()
            {
            }

            protected override void OnCalculate()
            {
                // Both values default to 0, so a line without a StraightLineFeature or without a
                // FloatValue counts as 0. A zero first value makes the result 0 through the guard
                // in Calculate.
                double valueD = 0;
                double valueS = 0;

                // Reads each line's Feature cast to StraightLineFeature, not its GeoFeature as the
                // other calculators do.
                StraightLineFeature feature = RefItem.Line1.Feature as StraightLineFeature;
                if (feature != null)
                {
                    if (feature.Value is FloatValue)
                    {
                        valueD = ((FloatValue)feature.Value).Value;
                    }
                }

                feature = RefItem.Line2.Feature as StraightLineFeature;
                if (feature != null)
                {
                    if (feature.Value is FloatValue)
                    {
                        valueS = ((FloatValue)feature.Value).Value;
                    }
                }

                double value = Calculate(valueD, valueS);

                RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(value), Unit.None);
            }

            /// <summary>
            /// Example: ivsd = 1.0 and ivss = 1.5 give (1.5 - 1.0) / 1.0 * 100 = 50. A second value
            /// smaller than the first gives a negative result.
            /// </summary>
            private static double Calculate(double ivsd, double ivss)
            {
                // Returning 0 here avoids dividing by zero, which for doubles would give infinity
                // or NaN instead of a number.
                if (ivsd == 0)
                {
                    return 0;
                }

                return (ivss - ivsd) / ivsd * 100;
            }
        }

        /// <summary>
        /// Template for the EF calculators. OnCalculate gets both lengths and leaves it to a
        /// subclass to turn them into end-diastolic and end-systolic volumes, then applies the
        /// shared EF formula.
        /// </summary>
        internal abstract class EFCal : Calculator<TwoStraightLine>
        {
            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    // Starts as NaN so that missing geometry or failed volumes still write an
                    // explicit NaN result rather than leave an old value.
                    float valueMode = float.NaN;
                    if (RefItem.Line1.GeoFeature != null && RefItem.Line2.GeoFeature != null)
                    {
                        // Lengths are rounded before they reach the volume formulas, so the
                        // volumes, and with them EF, are computed from the rounded lengths.
                        float lvidd = RoundValue(RefItem.Line1.GeoFeature.Length);
                        float lvids = RoundValue(RefItem.Line2.GeoFeature.Length);

                        float lvedv, lvesv;

                        // A false return leaves valueMode at NaN, which is then written as the
                        // result.
                        if (OnCalculateEdvEsv(lvidd, lvids, out lvedv, out lvesv))
                        {
                            valueMode = RoundValue(CardiacFormulas.EF(lvedv, lvesv));
                        }
                    }

                    // Runs whenever the feature exists, whether or not a value was computed, and
                    // always labels the result as a percentage.
                    RefItem.Feature.UpdateValue(PrimaryOutput, valueMode, Unit.Percentage);
                }
            }


            /// <summary>
            /// Implementations set both volumes from the two lengths and return false when either
            /// is NaN, which makes OnCalculate skip the EF formula.
            /// </summary>
            protected abstract bool OnCalculateEdvEsv(float lvidd, float lvids, out float lvedv, out float lvesv);

            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "EF" }; }
            }

            protected EFCal(TwoStraightLine twoStraightLine)
                : base(twoStraightLine) { }

            protected EFCal()
            {
            }
        }

        internal class EfCubeCal : EFCal
        {
            internal EfCubeCal(TwoStraightLine twoStraightLine)
                : base(twoStraightLine) { }

            internal EfCubeCal()
            {
            }

            /// <summary>
            /// Cube-method volumes. Each volume is rounded before the EF formula uses it.
            /// </summary>
            protected override bool OnCalculateEdvEsv(float lvidd, float lvids, out float lvedv, out float lvesv)
            {
                lvedv = RoundValue(CardiacFormulas.EDV_Cube(lvidd));
                lvesv = RoundValue(CardiacFormulas.ESV_Cube(lvids));

                return (!float.IsNaN(lvedv)) && (!float.IsNaN(lvesv));
            }
        }

        internal class EfTeichCal : EFCal
        {
            internal EfTeichCal(TwoStraightLine twoStraightLine)
                : base(twoStraightLine) { }

            internal EfTeichCal()
            {
            }

            /// <summary>
            /// Teichholz-method volumes, rounded and checked the same way as in EfCubeCal.
            /// </summary>
            protected override bool OnCalculateEdvEsv(float lvidd, float lvids, out float lvedv, out float lvesv)
            {
                lvedv = RoundValue(CardiacFormulas.EDV_Teichholz(lvidd));
                lvesv = RoundValue(CardiacFormulas.ESV_Teichholz(lvids));

                return (!float.IsNaN(lvedv)) && (!float.IsNaN(lvesv));
            }
        }

        /// <summary>
        /// Computes the MVcf value from both lengths and the horizontal distance between the two
        /// lines' start points.
        /// </summary>
        internal class MeanVcfCal : Calculator<TwoStraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "MVcf" }; }
            }

            internal MeanVcfCal()
            {
            }

            internal MeanVcfCal(TwoStraightLine twoStraightLine)
                : base(twoStraightLine) { }

            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    // Stays NaN when either geometry is missing, and that NaN is written with the
                    // MeanVcf unit.
                    float valueMvcf = float.NaN;
                    if (RefItem.Line1.GeoFeature != null && RefItem.Line2.GeoFeature != null)
                    {
                        float lvidd = RoundValue(RefItem.Line1.GeoFeature.Length);
                        float lvids = RoundValue(RefItem.Line2.GeoFeature.Length);
                        // Horizontal gap between the two lines' start points, for example start X
                        // values of 120 and 180 give 60. Abs makes the result independent of which
                        // line lies further left.
                        float lad = RoundValue(Math.Abs(RefItem.Line1.GeoFeature.StartPoint.X - RefItem.Line2.GeoFeature.StartPoint.X));

                        valueMvcf = RoundValue(CardiacFormulas.MVcfMeanVcf(lvidd, lvids, lad));
                    }

                    RefItem.Feature.UpdateValue(PrimaryOutput, valueMvcf, Unit.MeanVcf);
                }
            }
        }

        /// <summary>
        /// Computes RUV from the two line values and writes it in Milliliter.
        /// </summary>
        internal class ResidualUrineCal : Calculator<TwoStraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "RUV" }; }
            }
            internal ResidualUrineCal(TwoStraightLine twoStraightLine)
                : base(twoStraightLine) { }

            internal ResidualUrineCal() { }

            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    // Computes only when Line1 is measured in Centimeter; Line2's unit is not
                    // checked. Any other case writes NaN in Milliliter.
                    if (RefItem.Line1.GeoFeature != null
                        && RefItem.Line2.GeoFeature != null
                        && RefItem.Line1.GeoFeature.YUnit == Unit.Centimeter)
                    {
                        var s = RefItem.Line1.GeoFeature.FloatValue;
                        var d = RefItem.Line2.GeoFeature.FloatValue;

                        var r = UrologyFormulas.RUV(s, d);

                        // Rounded to the primary output's digit count.
                        RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(r, GetResultDigits(PrimaryOutput)), Unit.Milliliter);
                    }
                    else
                    {
                        RefItem.Feature.UpdateValue(PrimaryOutput, float.NaN, Unit.Milliliter);
                    }
                }
            }
        }

        /// <summary>
        /// Supports only the placeholder key and writes a NaN result; no value is taken from the
        /// two lines.
        /// </summary>
        internal class TwoDistanceCalBase : Calculator<TwoStraightLine>
        {
            internal TwoDistanceCalBase(TwoStraightLine twoStraightLine)
                : base(twoStraightLine) { }

            internal TwoDistanceCalBase() { }

            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { MeasureParam.PlaceholderKey }; }
            }

            protected override void OnCalculate()
            {
                // Each reference is checked first, so a calculator created through the
                // parameterless constructor, or one without a primary output, writes nothing.
                if (RefItem != null && RefItem.Feature != null && PrimaryOutput != null)
                {
                    RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(float.NaN), Unit.Unknown);
                }
            }
        }

        /// <summary>
        /// Reads a coefficient range from the meta at construction and computes the Tei index from
        /// the two lines' values.
        /// </summary>
        internal class TeiIndexCal : Calculator<TwoStraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { "Tei Index" }; }
            }

            /// <summary>
            /// Both stay NaN unless the coefficient argument parses as described in the
            /// constructor.
            /// </summary>
            private float _max = float.NaN;
            private float _min = float.NaN;

            public TeiIndexCal(TwoStraightLine twoStraightLine)
                : base(twoStraightLine)
            {
                // The coefficient is read as "min~max": for example "0.3~0.5" sets _min to 0.3 and
                // _max to 0.5. Empty parts are removed before counting, so "~0.5" leaves one part
                // and is ignored. Fewer or more than two parts, or a part that float.TryParse
                // rejects under the current culture, leaves both fields NaN.
                string val = string.Empty;
                if (twoStraightLine.Meta.TryGetArgValue(MeasureParam.CoefficientKey, out val) && !string.IsNullOrEmpty(val))
                {
                    float max, min;
                    string[] vals = val.Split(new[] { "~" }, StringSplitOptions.RemoveEmptyEntries);
                    if (vals.Length == 2 && !string.IsNullOrEmpty(vals[0]) && !string.IsNullOrEmpty(vals[1])
                        && float.TryParse(vals[0], out min)
                        && float.TryParse(vals[1], out max))
                    {
                        _max = max;
                        _min = min;
                    }
                }
            }

            internal TeiIndexCal()
            {
            }

            protected override void OnCalculate()
            {
                // Both inputs default to 0 when a line lacks a StraightLineFeature or a
                // FloatValue, the same fallback IvsThckCal uses.
                float valueA = 0;
                float valueB = 0;

                StraightLineFeature feature = RefItem.Line1.Feature as StraightLineFeature;
                if (feature != null)
                {
                    if (feature.Value is FloatValue)
                    {
                        valueA = ((FloatValue)feature.Value).Value;
                    }
                }

                feature = RefItem.Line2.Feature as StraightLineFeature;
                if (feature != null)
                {
                    if (feature.Value is FloatValue)
                    {
                        valueB = ((FloatValue)feature.Value).Value;
                    }
                }

                // The double result is rounded with the default overload and written without a
                // unit.
                double value = CardiacFormulas.TeiIndex(valueA, valueB);

                RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(value), Unit.Unknown);
            }
        }

        #endregion
    }
}
