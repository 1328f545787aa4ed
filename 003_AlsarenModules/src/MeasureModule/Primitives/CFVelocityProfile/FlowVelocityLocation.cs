/*
 * Represents a single-point measurement that reports blood flow velocity. CreateFlowVelocity
 * checks the meta, builds the item and attaches a FlowVelocityCal that points back at it. For each
 * point, the calculator asks the velocity-profile line's static helper for the velocity at the
 * point's logical position in the active visual. It then writes the rounded value into the item's
 * geo feature. Activation turns FlowEnhance on for every current visual that has flow and is not a
 * special replay visual, and deactivation turns it back off.
 */
namespace Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile
{
    using System;
    using Alsaren.DataManager.Infrastructure;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Modules.MeasureModule.Calculators;
    using Alsaren.Modules.MeasureModule.ItemMetas;
    using Alsaren.Modules.MeasureModule.Items;
    using Alsaren.Modules.MeasureModule.Results;
    using Alsaren.Modules.RenderModule;

    public class FlowVelocityLocation : Location
    {
        internal class FlowVelocityCal : LocationCal, IGeoCalculator
        {
            #region Properties

            protected internal override string[] SupportedOutputKeys
            {
                // Only one output key is offered, so each calculation publishes a single velocity
                // value.
                get { return new[] { "Velocity" }; }
            }

            #endregion

            #region IGeoCalculator Members

            public void Calculate(PointInfo pointInfo)
            {
                // Without a GeoFeature there is nowhere to store the result, so the point is
                // ignored and nothing is computed.
                if (RefItem.GeoFeature != null)
                {
                    var velocity = FlowVelocityProfileLine.VelocityProfileCal.ComputeFlowVelocity(
                        pointInfo.VisualArea.Mode.Visual, 
                        pointInfo.LogicPoint);
                    // The velocity is passed through RoundValue before it is stored, and it is
                    // tagged with Unit.Velocity.
                    this.RefItem.GeoFeature.UpdateValue(PrimaryOutput, this.RoundValue(velocity), Unit.Velocity);
                }
            }

            #endregion

            internal FlowVelocityCal(Location item)
                : base(item)
            {
            }

            protected internal FlowVelocityCal()
            {
            }

            /// <summary>
            /// Left empty because results are produced by Calculate(PointInfo) per point, not by
            /// the base calculation hook.
            /// </summary>
            protected override void OnCalculate()
            {
            }
        }

        internal FlowVelocityLocation(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent, true)
        {
        }

        internal static Location CreateFlowVelocity(ItemMeta meta, IMeasureItem parent)
        {
            // Rejects a null meta, or one whose base type is not FlowVelocity, with an
            // ArgumentException that has no message.
            if (meta == null || meta.BaseType != MeasureTypes.FlowVelocity)
            {
                throw new ArgumentException();
            }

            var item = new FlowVelocityLocation(meta, parent);
            // The calculator is attached after construction because it needs a reference to the
            // finished item.
            item.Calculator = new FlowVelocityCal(item);
            return item;
        }
        #region Public Methods and Operators

        protected override bool OnInitialize(LocationFeature measuredFeature)
        {
            // The supplied feature is discarded, and base initialization always receives null.
            return base.OnInitialize(null);
        }
        #endregion
        #region Methods

        protected override bool OnExecute(PointInfo args)
        {
            // Measuring is refused when the area has no mode or shows a special replay visual,
            // because ComputeFlowVelocity needs the mode's live visual.
            if (args.VisualArea.Mode == null || args.VisualArea.Mode.Visual is ISpecialReplayVisual)
            {
                return false;
            }

            return base.OnExecute(args);
        }

        #endregion

        protected internal override void OnActivate()
        {
            // Scans every visual currently on the scan image, taken from the probe manager
            // service.
            foreach (var visual in ServiceManager.Instance.GetService<IProbeManager>().ScanImage.CurrentVisuals.Values)
            {
                if (!(visual is ISpecialReplayVisual) && visual.Flow != null)
                {
                    visual.SetParameter(visual.Flow, RecordParams.FlowEnhance, true);
                }
            }
        }
        protected internal override void OnDeActivate()
        {
            foreach (var visual in ServiceManager.Instance.GetService<IProbeManager>().ScanImage.CurrentVisuals.Values)
            {
                if (!(visual is ISpecialReplayVisual) && visual.Flow != null)
                {
                    visual.SetParameter(visual.Flow, RecordParams.FlowEnhance, false);
                }
            }

            // Base deactivation runs only after flow enhancement has been cleared on every
            // eligible visual.
            base.OnDeActivate();
        }
    }
}
