/*
 * Two protocol items compute a flow volume from a diameter line and a velocity trace. FlowVolume
 * takes its velocities from a Doppler trace's auto-measured TAMAX and TAMEAN values. It derives
 * the coefficient from the host mode's Angle parameter on every calculation. FlowVolTaMax averages
 * the Y values of a drawn trace and keeps the coefficient as an adjustable parameter, which is
 * re-derived from the angle only when the trace lands on a different area. In both, the diameter
 * is converted to centimetres and turned into a rounded area that feeds the volume formula, and
 * each calculator clears the feature's values and rewrites one value per configured output.
 */
using System;
using System.Linq;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Models.Base.Modes;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Parameters;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.MeasureModule.ItemMetas;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.RenderModule;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Extensions;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.MeasureModule.Calculators;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// Protocol item with a diameter line and a semi-manual Doppler trace as children, built from
    /// the meta's child entries under the Diam and TAMAX keys. Create attaches FlowVolumeCal after
    /// construction.
    /// </summary>
    public class FlowVolume : ProtocolItem
    {
        internal static readonly string ItemDiamKey = "Diam";
        internal static readonly string ItemTATraceKey = "TAMAX";
        public StraightLine Diam { get; private set; }
        public SemiManualTrace TATrace { get; private set; }

        protected FlowVolume(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            Diam = meta.ChildItems[ItemDiamKey].CreateItem(this) as StraightLine;
            TATrace = meta.ChildItems[ItemTATraceKey].CreateItem(this) as SemiManualTrace;

            // The as-casts yield null when a child meta creates a different item type. The
            // children are registered only when both casts succeed, so a mismatch leaves
            // ChildItems without either of them.
            if (Diam != null && TATrace != null)
            {
                ChildItems.Add(Diam);
                ChildItems.Add(TATrace);
            }
        }

        internal static FlowVolume Create(ItemMeta meta, IMeasureItem parent)
        {
            // A null meta, or one whose base type is not FlowVol, is rejected with an
            // ArgumentException before any child is created.
            if (meta == null || meta.BaseType != MeasureTypes.FlowVol)
            {
                throw new ArgumentException();
            }
            FlowVolume fv = new FlowVolume(meta, parent);
            fv.Calculator = new FlowVolumeCal(fv);
            return fv;
        }

        /// <summary>
        /// Produces three outputs: the mean-velocity volume (FLOW VOL), the maximum-velocity volume
        /// (FLOW VOL(MAX)) and the area computed from the diameter.
        /// </summary>
        internal class FlowVolumeCal : Calculator<FlowVolume>
        {
            /// <summary>
            /// Bounds for the angle-derived coefficient in ParseCoefficient: a value below 0.5
            /// becomes 0.5 and one above 1.0 becomes 1.0.
            /// </summary>
            private static readonly float CoefficientMax = 1.0f;
            private static readonly float CoefficientMin = 0.5f;
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new string[] { "FLOW VOL", "FLOW VOL(MAX)", "Flow Area" };
                }
            }

            internal FlowVolumeCal(FlowVolume item)
                : base(item)
            { }
            internal FlowVolumeCal()
            { }

            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    // Old values are cleared first. An output whose inputs are missing is then
                    // rewritten from NaN rather than keeping an earlier number.
                    RefItem.Feature.Values.Clear();
                    float flowArea = float.NaN;
                    float diam;
                    float maxValue = float.NaN;
                    float meanValue = float.NaN;
                    // The line length is converted from the line's X unit to centimetres. If there
                    // is no geometry or the conversion fails, the area and both volumes stay NaN.
                    if (RefItem.Diam.GeoFeature != null && ((float)RefItem.Diam.GeoFeature.Length).TryConvertUnit(RefItem.Diam.GeoFeature.XUnit, Unit.DistanceCM, out diam))
                    {
                        // The area is rounded here, before it enters the volume formula, so both
                        // volumes are computed from the rounded area and not the exact one.
                        flowArea = RoundValue(GeneralFormulas.Area(diam, diam));
                        // Volumes need the trace's auto-measured values. A trace feature of any
                        // other type leaves both volumes NaN, while the area is still reported.
                        DopplerTraceFeature traceFeature = RefItem.TATrace.Feature as DopplerTraceFeature;
                        if (traceFeature != null)
                        {
                            // MAX
                            float coefficient = ParseCoefficient(traceFeature);
                            // Only the TAMAX volume uses the coefficient derived from the angle.
                            maxValue = CalcualteFlowVol(traceFeature.AutoMeasureValues, "TAMAX", flowArea, coefficient);
                            // mean
                            coefficient = 1.0f;
                            // The mean volume uses a fixed coefficient of 1.0, so the angle
                            // affects only FLOW VOL(MAX).
                            meanValue = CalcualteFlowVol(traceFeature.AutoMeasureValues, "TAMEAN", flowArea, coefficient);
                        }
                    }
                    // Only the outputs configured for this item are written. Names are matched
                    // exactly, so an output with any other name is skipped.
                    foreach (OutputItem item in Outputs)
                    {
                        if (String.Equals(item.Name, "FLOW VOL"))
                        {
                            RefItem.Feature.UpdateValue(item, RoundValue(meanValue), Unit.Vcm3, true);
                        }
                        else if (String.Equals(item.Name, "FLOW VOL(MAX)"))
                        {
                            RefItem.Feature.UpdateValue(item, RoundValue(maxValue), Unit.Vcm3, true);
                        }
                        else if (String.Equals(item.Name, "Flow Area"))
                        {
                            RefItem.Feature.UpdateValue(item, RoundValue(flowArea), Unit.Area, true);
                        }
                    }
                }
            }

            /// <summary>
            /// Starts from the meta's Coefficient argument, or 0.75 when it is absent. That value
            /// is replaced by one computed from the Angle parameter when the trace has a host area,
            /// the area has a mode, and the mode holds the angle as a FloatParameter.
            /// </summary>
            private float ParseCoefficient(DopplerTraceFeature traceFeature)
            {
                float coefficient = RefItem.Meta.GetArgValue<float>(MeasureParam.CoefficientKey, 0.75f);
                if ((traceFeature != null) && (traceFeature.HostArea != null))
                {
                    IMode mode = traceFeature.HostArea.Mode;
                    if (mode != null)
                    {
                        FloatParameter param = mode.Parameters.TryGetItem(RecordParams.Angle) as FloatParameter;
                        if (param != null)
                        {
                            float calculateValue = GeneralFormulas.FlowVolCoefficient((float)NumericTools.ToRadians(param.Value));
                            // When the configured coefficient is NaN, the angle result is not used
                            // and NaN is returned, which makes the TAMAX volume NaN.
                            if (!float.IsNaN(coefficient))
                            {
                                if (calculateValue < CoefficientMin)
                                {
                                    calculateValue = CoefficientMin;
                                }
                                else if (calculateValue > CoefficientMax)
                                {
                                    calculateValue = CoefficientMax;
                                }
                                // The value is clamped and then rounded to two decimals. For
                                // example, a computed 0.8666 becomes 0.87, and 0.42 is raised to
                                // 0.5.
                                coefficient = (float)Math.Round(calculateValue, 2);
                            }
                        }
                    }
                }
                return coefficient;
            }

            /// <summary>
            /// Returns NaN unless the value list, area and coefficient are all usable, the key is
            /// TAMAX or TAMEAN, and the trace holds a non-NaN value under that key. Both keys go
            /// through the same FlowVolTAMAX formula and differ only in the velocity and
            /// coefficient passed.
            /// </summary>
            private float CalcualteFlowVol(INamedList<FloatValue> values, string taKey, float flowArea, float coefficient)
            {
                float flowVol = float.NaN;
                if (values != null && !Single.IsNaN(flowArea) && !Single.IsNaN(coefficient))
                {
                    if (taKey.Equals("TAMAX") || taKey.Equals("TAMEAN"))
                    {
                        FloatValue taValue = values.TryGetItem(taKey);
                        if (taValue != null && !float.IsNaN(taValue.Value))
                        {
                            flowVol = GeneralFormulas.FlowVolTAMAX(flowArea, taValue.Value, coefficient);
                        }
                    }
                }
                return flowVol;
            }
        }
    }

    /// <summary>
    /// Variant whose velocity comes from a drawn Trace rather than auto-measured values. Its
    /// coefficient is a FloatParameter held on the item, so it persists between calculations
    /// instead of being re-derived each time.
    /// </summary>
    public class FlowVolTaMax : ProtocolItem
    {
        internal static readonly string ItemDiamKey = "Diam";
        internal static readonly string ItemTaMaxKey = "TAMAX";
        internal static readonly string CoefficientKey = "Coefficient";
        private static readonly float CoefficientMax = 1.0f;
        private static readonly float CoefficientMin = 0.5f;
        private static readonly string CoefficientMeta = "[0.5, 1, 51]";
        private static readonly string CoefficientDefaultValue = "0.75";
        public StraightLine Diam { get; private set; }
        public Trace TAMAX { get; private set; }
        public FloatParameter Coefficient { get; private set; }

        protected FlowVolTaMax(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            Diam = meta.ChildItems[ItemDiamKey].CreateItem(this) as StraightLine;
            TAMAX = meta.ChildItems[ItemTaMaxKey].CreateItem(this) as Trace;
            string value;
            // The meta's Coefficient argument is used when present and non-empty; otherwise the
            // parameter starts at 0.75.
            if (!meta.TryGetArgValue(CoefficientKey, out value) || string.IsNullOrEmpty(value))
            {
                value = CoefficientDefaultValue;
            }
            Coefficient = MeasureItem.CreateLinearFloatParam(CoefficientKey, CoefficientMeta, value);
            // Each ValueChanged raised by the coefficient parameter triggers a fresh calculation.
            Coefficient.ValueChanged += new EventHandler(OnCoefficientChanged);

            // As in FlowVolume, both children are added only when both casts succeed.
            if (Diam != null && TAMAX != null)
            {
                ChildItems.Add(Diam);
                ChildItems.Add(TAMAX);
            }
        }

        private void OnCoefficientChanged(object sender, EventArgs e)
        {
            // No calculation runs while no calculator is attached.
            if (Calculator != null)
            {
                Calculator.Calculate();
            }
        }

        /// <summary>
        /// For a Cop action on the TAMAX trace, the trace's host area is captured before the base
        /// step runs, so a move to a different area can be detected afterwards. Only then is the
        /// coefficient re-derived from that area's Angle parameter, clamped to 0.5–1.0 and rounded
        /// to two decimals. Staying on the same area keeps whatever coefficient is already set.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (CurrentChildItem == TAMAX && args.Action == PointAction.Cop)
            {
                IVisualArea hostAreaOri = null;
                if (TAMAX.GeoFeature != null)
                {
                    hostAreaOri = TAMAX.GeoFeature.HostArea;
                }
                bool result = base.OnExecute(args);
                if (result && TAMAX.GeoFeature != null && TAMAX.GeoFeature.HostArea != null && hostAreaOri != TAMAX.GeoFeature.HostArea)
                {
                    IMode mode = TAMAX.GeoFeature.HostArea.Mode;
                    if (mode != null)
                    {
                        FloatParameter param = mode.Parameters.TryGetItem(RecordParams.Angle) as FloatParameter;
                        if (param != null)
                        {
                            float calculateValue = GeneralFormulas.FlowVolCoefficient((float)NumericTools.ToRadians(param.Value));
                            // Unlike ParseCoefficient, this tests the computed value, so a NaN
                            // result leaves the current coefficient as it is.
                            if (!float.IsNaN(calculateValue))
                            {
                                if (calculateValue < CoefficientMin)
                                {
                                    calculateValue = CoefficientMin;
                                }
                                else if (calculateValue > CoefficientMax)
                                {
                                    calculateValue = CoefficientMax;
                                }
                                Coefficient.Value = (float)Math.Round(calculateValue, 2);
                            }
                        }
                    }
                }
                return result;
            }
            return base.OnExecute(args);
        }

        /// <summary>
        /// Reports the volume and the area only; unlike FlowVolumeCal, there is no separate
        /// maximum-volume output.
        /// </summary>
        internal class FlowVolTaMaxCal : Calculator<FlowVolTaMax>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new string[] { "FLOW VOL", "Flow Area" };
                }
            }

            public FlowVolTaMaxCal(FlowVolTaMax item)
                : base(item)
            { }

            public FlowVolTaMaxCal()
            { }

            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    float flowArea = float.NaN;
                    float ta = float.NaN;
                    float diam;
                    float flowVol = float.NaN;
                    RefItem.Feature.Values.Clear();
                    if (RefItem.Diam.GeoFeature != null && ((float)RefItem.Diam.GeoFeature.Length).TryConvertUnit(RefItem.Diam.GeoFeature.XUnit, Unit.DistanceCM, out diam))
                    {
                        // The area is rounded before it is used, as in FlowVolumeCal.
                        flowArea = RoundValue(GeneralFormulas.Area(diam, diam));
                    }

                    // The velocity is the AverageVelocity of the Y coordinates of all trace
                    // points. An absent or empty trace leaves it NaN, and the volume with it.
                    if (RefItem.TAMAX.GeoFeature != null && RefItem.TAMAX.GeoFeature.Points.Count > 0)
                    {
                        ta = GeneralFormulas.AverageVelocity(RefItem.TAMAX.GeoFeature.Points.Select(x => x.Y).ToList());
                    }

                    if (!float.IsNaN(flowArea) && !float.IsNaN(ta) && RefItem.TAMAX.GeoFeature != null)
                    {
                        // The current value of the Coefficient parameter is used, whether it was
                        // set by the user or derived from the angle in OnExecute.
                        flowVol = GeneralFormulas.FlowVolTAMAX(flowArea, ta, RefItem.Coefficient.Value);
                        GeneralFormulas.TiEnv(RefItem.TAMAX.GeoFeature.Points.ToList());
                        // The formula result is multiplied by 60 before it is reported in
                        // Unit.Vcs. For example, a formula result of 1.5 is written as 90.
                        flowVol *= 60;
                    }

                    foreach (OutputItem item in Outputs)
                    {
                        if (String.Equals(item.Name, "FLOW VOL"))
                        {
                            // FLOW VOL and Flow Area are tested independently rather than with
                            // else-if, but each output has a single name, so at most one of them
                            // writes for a given item.
                            RefItem.Feature.UpdateValue(item, RoundValue(flowVol), Unit.Vcs, true);
                        }
                        if (String.Equals(item.Name, "Flow Area"))
                        {
                            RefItem.Feature.UpdateValue(item, RoundValue(flowArea), Unit.Area, true);
                        }
                    }
                }
            }
        }
    }
}
