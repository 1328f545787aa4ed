/*
 * A straight-line measurement that reads color flow velocities from the image under its points.
 * While active, it turns on the flow line profile for each flow-bearing visual except special
 * replay ones, and turns it off again on deactivation. A right click while waiting places a single
 * point, whose velocity goes to CFVP-A. A two-point line writes CFVP-A and CFVP-B at its ends and,
 * once finished, sends the velocity profile along the line to the measure service. The nested
 * calculator converts logical points to clamped view-port coordinates before asking the visual for
 * values.
 */
using System;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile
{
    public class FlowVelocityProfileLine : StraightLine
    {
        public FlowVelocityProfileLine(ItemMeta meta, IMeasureItem parent) : base(meta, parent)
        {
        }

        /// <summary>
        /// The passed feature is ignored, so base initialization always starts without a measured
        /// feature.
        /// </summary>
        protected override bool OnInitialize(StraightLineFeature measuredFeature)
        {
            return base.OnInitialize(null);
        }

        protected internal override void OnActivate()
        {
            var probe = ServiceManager.Instance.GetService<IProbeManager>();
            foreach (var visual in probe.ScanImage.CurrentVisuals.Values)
            {
                if (visual is ISpecialReplayVisual)
                    continue;
                if (visual.Flow != null)
                    visual.SetParameter(visual.Flow, RecordParams.FlowLineProfile, true);
            }
        }

        protected internal override void OnDeActivate()
        {
            var probe = ServiceManager.Instance.GetService<IProbeManager>();
            foreach (var visual in probe.ScanImage.CurrentVisuals.Values)
            {
                if (visual is ISpecialReplayVisual)
                    continue;
                if (visual.Flow != null)
                    visual.SetParameter(visual.Flow, RecordParams.FlowLineProfile, false);
            }

            // A measurement left waiting with a feature, such as a single right-click point, is
            // deleted through the measure service and all its steps are undone.
            if (State == ItemStates.Waiting && Feature != null)
            {
                ServiceManager.Instance.GetService<IMeasureService>().DeleteTopFeature(Feature);
                UnExecute(UnExecuteAction.AllSteps);
            }
        }

        protected override bool OnExecute(PointInfo args)
        {
            // Points on an area without a mode, or on a special replay visual, are refused.
            if (args.VisualArea.Mode == null || args.VisualArea.Mode.Visual is ISpecialReplayVisual)
                return false;
            // A right click while waiting creates a one-point line with a NaN end point and
            // returns without running the base execution; a further right click keeps the existing
            // feature.
            if (State == ItemStates.Waiting && args.Action == PointAction.RightClick)
            {
                if (GeoFeature == null)
                {
                    GeoFeature = new StraightLineFeature(args.LogicPoint, new Point(double.NaN, double.NaN), this, args.XUnit, args.YUnit, "");
                }
                return true;
            }
            var oldState = State;
            var rslt = base.OnExecute(args);
            // The profile is sent only on the step that moves the line from Running to Finished,
            // using the finished start and end points.
            if (rslt && oldState == ItemStates.Running && State == ItemStates.Finished)
            {
                var pr = VelocityProfileCal.ProfileFlowVelocity(GeoFeature.HostArea.Mode.Visual, GeoFeature.StartPoint, GeoFeature.EndPoint);
                ServiceManager.Instance.GetService<IMeasureService>().FlowVelocityProfile.UpdateProfileLine(Feature, pr);
            }
            return rslt;
        }

        protected override void OnExecuted(PointInfo args)
        {
            if (GeoFeature != null && Calculator != null)
            {
                // A NaN end point marks the right-click point line, for which only the velocity
                // under the current point goes into CFVP-A; otherwise both ends are calculated.
                if (double.IsNaN(GeoFeature.EndPoint.X) && double.IsNaN(GeoFeature.EndPoint.Y))
                    ((IGeoCalculator)Calculator).Calculate(args);
                else Calculator.Calculate();
            }
        }

        /// <summary>
        /// Rejects null metadata or any base type other than FlowVelocityProfile before building
        /// the line and attaching its calculator.
        /// </summary>
        internal static StraightLine CreateVelocityProfile(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.FlowVelocityProfile)
            {
                throw new ArgumentException();
            }

            var rslt = new FlowVelocityProfileLine(meta, parent);
            rslt.Calculator = new VelocityProfileCal(rslt);
            return rslt;
        }

        internal class VelocityProfileCal : Calculator<FlowVelocityProfileLine>, IGeoCalculator
        {
            private static readonly string[] OutputKeys = {"CFVP","CFVP-A", "CFVP-B"};
            protected internal override string[] SupportedOutputKeys => OutputKeys;

            public VelocityProfileCal(FlowVelocityProfileLine refItem) : base(refItem) { }
            internal VelocityProfileCal() { }
            protected override void OnCalculate()
            {
                // Writes the rounded velocity at the start point to CFVP-A and at the end point to
                // CFVP-B; NaN is written where no single value is available.
                var feature = RefItem.GeoFeature;
                if (feature != null)
                {
                    var visual = feature.HostArea.Mode.Visual;
                    var value = ComputeFlowVelocity(visual, feature.StartPoint);
                    RefItem.GeoFeature.UpdateValue(Outputs["CFVP-A"], RoundValue(value), Unit.M_S);

                    value = ComputeFlowVelocity(visual, feature.EndPoint);
                    RefItem.GeoFeature.UpdateValue(Outputs["CFVP-B"], RoundValue(value), Unit.M_S);

                }
            }

            public void Calculate(PointInfo pointInfo)
            {
                var value = ComputeFlowVelocity(pointInfo.VisualArea.Mode.Visual, pointInfo.LogicPoint);
                RefItem.GeoFeature.UpdateValue(Outputs["CFVP-A"], RoundValue(value), Unit.M_S);
            }

            internal static double[] ProfileFlowVelocity(IVisual visual, Point startPoint, Point endPoint)
            {
                var rslts = new System.Collections.Generic.List<double>();

                // Both points are converted back through the primary tissue view port, which must
                // be a TissueViewPort or the cast throws.
                var sp = ((TissueViewPort)visual.PrimaryTissueArea.ViewPort).ConvertBack(startPoint);
                var ep = ((TissueViewPort)visual.PrimaryTissueArea.ViewPort).ConvertBack(endPoint);

                if (visual.Flow != null)
                {
                    // Each coordinate is clamped to 0..1, so a converted point of (1.2, -0.1) is
                    // sent as (1, 0); the four values are start X, start Y, end X and end Y.
                    var points = new[] { Math.Max(0, Math.Min(1, sp.X)), Math.Max(0, Math.Min(1, sp.Y)), Math.Max(0, Math.Min(1, ep.X)), Math.Max(0, Math.Min(1, ep.Y)) };
                    var list = visual.ComputeParameter(RecordParams.FlowLineProfile, points) as double[];
                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            // Each profile sample is rounded to three decimals; with no flow, or
                            // when the visual returns no double array, the result is an empty
                            // array.
                            rslts.Add(Math.Round(item, 3));
                        }
                    }
                }
                return rslts.ToArray();
            }

            internal static double ComputeFlowVelocity(IVisual visual, Point logicalPoint)
            {
                var sp = ((TissueViewPort)visual.PrimaryTissueArea.ViewPort).ConvertBack(logicalPoint);

                if (visual.Flow != null)
                {
                    var points = new[] {Math.Max(0, Math.Min(1, sp.X)), Math.Max(0, Math.Min(1, sp.Y))};
                    var lists = visual.ComputeParameter(RecordParams.FlowLineProfile, points) as double[];
                    // Only a result with exactly one element counts as a velocity; any other
                    // result gives NaN.
                    if (lists != null && lists.Length == 1)
                        return lists[0];
                }
                return double.NaN;
            }
        }
    }
}
