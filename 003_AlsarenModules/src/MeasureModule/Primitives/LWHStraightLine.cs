/*
 * Builds a measurement item from three straight-line children, L, W and H, created from the meta's
 * child entries under those keys, plus an optional coefficient read from the meta's arguments.
 * Each creator checks the meta's base type and attaches one calculator: a volume calculator that
 * also reports the average of the three lengths, a mean calculator, or a max calculator. Every
 * calculator reads the lines' GeoFeature float values and stops early when the item has no
 * Feature. Each writes NaN when its required inputs are missing, with lengths in mm and volume in
 * mL.
 */
using System;
using System.Globalization;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class LWHStraightLine : ProtocolItem
    {
        internal static readonly string LineLKey = "L";
        internal static readonly string LineHKey = "H";
        internal static readonly string LineWKey = "W";

        public StraightLine L { get; private set; }
        public StraightLine H { get; private set; }
        public StraightLine W { get; private set; }
        /// <summary>
        /// Coefficient stays 0 when the argument is absent or cannot be parsed; the volume
        /// calculator treats any value not above 0 as a request for the default coefficient.
        /// </summary>
        public double Coefficient { get; private set; }

        public LWHStraightLine(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            // AddChild StraightLine (L)
            L = meta.ChildItems[LineLKey].CreateItem(this) as StraightLine;

            // AddChild StraightLine (W)
            W = meta.ChildItems[LineWKey].CreateItem(this) as StraightLine;

            // AddChild StraightLine (H)
            H = meta.ChildItems[LineHKey].CreateItem(this) as StraightLine;

            if (meta.Args.ContainsKey(MeasureParam.CoefficientKey))
            {
                double result = 0;
                // The value is parsed as a float in the invariant culture without thousands
                // separators, so "1.5" gives 1.5 while "1,5" fails and leaves Coefficient at 0.
                if (double.TryParse(meta.Args[MeasureParam.CoefficientKey].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                {
                    Coefficient = result;
                }
            }


            // The children are added only when all three lines were created, in the order L, W, H;
            // if any is null, ChildItems gets none of them while the properties still hold the
            // ones that exist.
            if (L != null && W != null && H != null)
            {
                ChildItems.Add(L);
                ChildItems.Add(W);
                ChildItems.Add(H);
            }
        }

        #region ProtocolItem Creators
        public static LWHStraightLine CreateVolume(ItemMeta meta, IMeasureItem parent)
        {
            // Each creator accepts exactly one base type and throws ArgumentException for any
            // other before building the item.
            if (meta.BaseType != MeasureTypes.VolumeThreeDistance) { throw new ArgumentException(); }

            var item = new LWHStraightLine(meta, parent);
            item.Calculator = new VolumeThreeDistanceCal(item);
            return item;
        }

        public static LWHStraightLine CreateMean(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.ThreeDistanceMean) { throw new ArgumentException(); }

            var item = new LWHStraightLine(meta, parent);
            item.Calculator = new ThreeDistMeanCalculator(item);
            return item;
        }

        public static LWHStraightLine CreateMax(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.ThreeDistanceMax) { throw new ArgumentException(); }

            var item = new LWHStraightLine(meta, parent);
            item.Calculator = new ThreeDistMaxCalculator(item);
            return item;
        }

        #endregion ProtocolItem Creators

        #region VolumeThreeDistanceCal
        internal class VolumeThreeDistanceCal : VolumeCalBase<LWHStraightLine>
        {
            /// <summary>
            /// OnCalculate matches the names of its Outputs against these two keys; an output with
            /// any other name gets no value.
            /// </summary>
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { "Volume", "Avg" }; }
            }
            public VolumeThreeDistanceCal(LWHStraightLine lwhStraightLine)
                : base(lwhStraightLine)
            {

            }
            internal VolumeThreeDistanceCal() { }

            protected override void OnCalculate()
            {
                if (RefItem.Feature == null)
                {
                    return;
                }

                if (RefItem.L.GeoFeature != null && RefItem.W.GeoFeature != null && RefItem.H.GeoFeature != null)
                {
                    float l = RefItem.L.GeoFeature.FloatValue;
                    float w = RefItem.W.GeoFeature.FloatValue;
                    float h = RefItem.H.GeoFeature.FloatValue;
                    // The default coefficient is replaced only by a positive per-item Coefficient;
                    // 0 from a missing or failed argument, or a negative value, keeps the default.
                    double coffe = GeneralFormulas.VolumeCofficient;
                    if(RefItem != null && RefItem.Coefficient > 0)
                    {
                        coffe = RefItem.Coefficient;
                    }

                    // remove existing values
                    RefItem.Feature.Values.Clear();

                    // set new values accordingly to the supported outputs
                    foreach (OutputItem ouput in Outputs)
                    {
                        if (string.Equals(ouput.Name, "Volume"))
                        {
                            // The volume comes from GeneralFormulas.Volume with the chosen
                            // coefficient and is rounded using the primary output's digit count.
                            var v = RoundValue(
                                Alsaren.Modules.MeasureModule.Formulas.GeneralFormulas.Volume(l, w, h, coffe),
                                GetResultDigits(PrimaryOutput));

                            RefItem.Feature.UpdateValue(ouput, v, Unit.mL);
                        }
                        else if (string.Equals(ouput.Name, "Avg"))
                        {
                            // Avg is the plain mean of the three lengths: 30, 20 and 10 give 20.
                            // It is reported in L's Y unit and rounded by RoundValue without a
                            // digit count.
                            var v = (l + w + h) / 3;
                            RefItem.Feature.UpdateValue(ouput, RoundValue(v), RefItem.L.GeoFeature.YUnit);
                        }
                    }
                }
                else
                {
                    // When any line lacks a feature, only the primary output is set, to NaN.
                    RefItem.Feature.UpdateValue(PrimaryOutput, float.NaN, Unit.mL);
                }
            }
        }
        #endregion VolumeThreeDistanceCal

        #region ThreeDistMeanCalculator
        internal class ThreeDistMeanCalculator : Calculator<LWHStraightLine>
        {
            internal static readonly string DistanceKey = "Distance";
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { DistanceKey }; }
            }
            public ThreeDistMeanCalculator(LWHStraightLine item)
                : base(item)
            {

            }
            internal ThreeDistMeanCalculator() { }

            protected override void OnCalculate()
            {
                if (RefItem.Feature == null)
                {
                    return;
                }

                // The mean needs all three lengths; if any line has no feature, the result is NaN.
                if (RefItem.L.GeoFeature != null && RefItem.W.GeoFeature != null && RefItem.H.GeoFeature != null)
                {
                    float l =  RefItem.L.GeoFeature.FloatValue;
                    float w =  RefItem.W.GeoFeature.FloatValue;
                    float h =  RefItem.H.GeoFeature.FloatValue;

                    float result = RoundValue(
                                        Formulas.ObstetricsFormulas.GSMean(l, w, h), 
                                        GetResultDigits(PrimaryOutput));

                    RefItem.Feature.UpdateValue(PrimaryOutput, result, Unit.mm);
                }
                else
                {
                    RefItem.Feature.UpdateValue(PrimaryOutput, float.NaN, Unit.mm);
                }
            }
        }
        #endregion ThreeDistMeanCalculator
        #region ThreeDistMaxCalculator
        internal class ThreeDistMaxCalculator : Calculator<LWHStraightLine>
        {
            internal static readonly string DistanceKey = "Distance";
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { DistanceKey }; }
            }
            public ThreeDistMaxCalculator(LWHStraightLine item)
                : base(item)
            {

            }
            internal ThreeDistMaxCalculator() { }

            protected override void OnCalculate()
            {
                if (RefItem.Feature == null)
                {
                    return;
                }

                // Unlike the mean, the max gives NaN only when all three lines lack a feature.
                if (RefItem.L.GeoFeature == null && RefItem.W.GeoFeature == null && RefItem.H.GeoFeature == null)
                {
                    RefItem.Feature.UpdateValue(PrimaryOutput, float.NaN, Unit.mm);
                    return;
                }

                // A missing length stays 0, so L = 15, W absent and H = 8 are passed on as
                // GSMax(15, 0, 8).
                float l = 0, w = 0, h = 0;
                if (RefItem.L.GeoFeature != null)
                {
                    l = RefItem.L.GeoFeature.FloatValue;
                }

                if (RefItem.W.GeoFeature != null)
                {
                    w = RefItem.W.GeoFeature.FloatValue;
                }

                if (RefItem.H.GeoFeature != null)
                {
                    h = RefItem.H.GeoFeature.FloatValue;
                }

                float result = RoundValue(
                                    Formulas.ObstetricsFormulas.GSMax(l, w, h), 
                                    GetResultDigits(PrimaryOutput));


                RefItem.Feature.UpdateValue(PrimaryOutput, result, Unit.mm);
            }
        }
        #endregion ThreeDistMaxCalculator
    }
}
