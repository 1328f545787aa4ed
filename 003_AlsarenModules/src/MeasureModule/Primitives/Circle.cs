/*
 * Draws a circle from pointer events on top of the ellipse logic. The first press anchors one end
 * of a diameter, moves drag the other end while the second axis is held to the same length, and a
 * second press fixes the shape. State moves from Waiting to Running to Finished, and the caliper
 * is hidden while drawing and shown again on finishing, undo, deactivation and deselection. The
 * nested calculator turns an image function's average strain along the diameter into a percentage.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Functions;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class Circle : Ellipse
    {
        public Circle(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
        }

        /// <summary>
        /// Unlocks the caliper first; the base call then stores the feature and picks Finished when
        /// a feature is given or Waiting when it is null.
        /// </summary>
        protected override bool OnInitialize(EllipseFeature measuredFeature)
        {
            CaliperExtension.UnlockCaliper();
            CaliperExtension.ShowCaliper();
            return base.OnInitialize(measuredFeature);
        }

        protected override bool OnExecute(PointInfo args)
        {
            if (args == null)
                return false;
            // A press on a finished circle starts a new one. Initialize keeps the old feature only
            // when repeated measuring is allowed, and this same press then goes on into the
            // Waiting branch.
            if (State == ItemStates.Finished)
            {
                switch (args.Action)
                {
                    case PointAction.MOVE:
                    case PointAction.UP:
                        return false;
                    case PointAction.DOWN:
                        Initialize(this.AllowRepeatedlyMeasure ? GeoFeature : null);
                        State = ItemStates.Waiting;
                        break;
                }
            }
            if (State == ItemStates.Waiting)
            {
                switch (args.Action)
                {
                    case PointAction.MOVE:
                    case PointAction.UP:
                        return false;
                    case PointAction.DOWN:
                        // A new feature is made when none exists or its units differ from the
                        // pointer's; otherwise all four points of the old one collapse onto the
                        // press.
                        if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit)
                        {
                            GeoFeature = new EllipseFeature(args.LogicPoint, this, args.XUnit, args.YUnit);
                        }
                        else
                        {
                            GeoFeature.Edit(args.LogicPoint);
                        }
                        GeoFeature.ActivePointIndex = 1;
                        CaliperExtension.HideCaliper();
                        State = ItemStates.Running;
                        // The Running branch rejects events from any other visual area, so the
                        // drawing stays on the area where it began.
                        GeoFeature.HostArea = args.VisualArea;
                        break;
                }
                return true;
            }

            if (State == ItemStates.Running)
            {
                if (GeoFeature.HostArea != args.VisualArea)
                {
                    return false;
                }

                switch (args.Action)
                {
                    case PointAction.MOVE:
                        // With false, the second axis's half length is set to half the first
                        // axis's length, so the outline stays a circle: ends (0,0) and (6,0) put
                        // the other axis ends 3 away from (3,0). A move whose bounds would leave
                        // ContainerBound is not applied.
                        GeoFeature.AdjustPoints(args.ContainerBound, args.LogicPoint, false);
                        break;
                    case PointAction.UP:
                        return false;
                    case PointAction.DOWN:
                        GeoFeature.AdjustPoints(args.ContainerBound, args.LogicPoint, false);
                        GeoFeature.ActivePointIndex = -1;
                        State = ItemStates.Finished;
                        CaliperExtension.ShowCaliper();
                        break;
                }
            }

            return true;
        }

        protected override void OnUnExecuteOneStep()
        {
            // Undoing a finished circle discards it and goes back to Waiting if this item is still
            // selected, or to Idle otherwise.
            if (State == ItemStates.Finished)
            {
                if (GeoFeature != null)
                {
                    GeoFeature.DetachGeometry();
                }
                GeoFeature = null;
                State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                CaliperExtension.ShowCaliper();
                return;
            }

            if (State == ItemStates.Running && GeoFeature != null)
            {
                // A near-zero x-axis means only the first press has happened, so the feature is
                // discarded the same way.
                if (GeoFeature.XAxisLength <= 0.001)
                {
                    GeoFeature.DetachGeometry();
                    GeoFeature = null;
                    State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                    CaliperExtension.ShowCaliper();
                    return;
                }
                // Otherwise only the drag is undone: every point returns to the first press, the
                // pointer is synced there and point 1 becomes active again, so the item stays
                // Running.
                GeoFeature.Edit(GeoFeature.Points[0]);
                PointExtension.SynchToMainMonitorScreen(GeoFeature.Points[0], GeoFeature.HostArea);
                GeoFeature.ActivePointIndex = 1;
            }
        }

        protected internal override void OnDeActivate()
        {
            // Clearing the active point here and in OnUnSelected leaves no point in a drag state
            // once the item loses focus.
            base.OnDeActivate();
            CaliperExtension.ShowCaliper();
            if (GeoFeature != null)
                GeoFeature.ActivePointIndex = -1;
        }

        protected internal override void OnUnSelected()
        {
            base.OnUnSelected();
            CaliperExtension.ShowCaliper();
            if (GeoFeature != null)
                GeoFeature.ActivePointIndex = -1;
        }

        internal static Circle CreateStrain(ItemMeta meta, IMeasureItem parent)
        {
            Circle circle = new Circle(meta, parent);
            circle.Calculator = new StrainCal(circle);
            return circle;
        }

        internal class StrainCal : Calculator<Ellipse>
        {
            #region Members

            internal static readonly string StrainKey = "Strain";

            /// <summary>
            /// Cached so that every read of SupportedOutputKeys returns the same one-key array.
            /// </summary>
            private static readonly string[] StrainKeys = new string[] { StrainKey };

            #endregion

            #region Overrides

            protected internal override string[] SupportedOutputKeys
            {
                get { return StrainKeys; }
            }

            #endregion

            #region Constructor

            public StrainCal(Ellipse ellipse)
                : base(ellipse)
            {
            }

            internal StrainCal() { }

            #endregion

            #region Methods

            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature != null && RefItem.GeoFeature.HostArea != null)
                {
                    double result = double.NaN;
                    // The result stays NaN unless the circle is finished and the host visual
                    // offers a function under the key EI that implements IElastoImageCalculate.
                    if (RefItem.State == ItemStates.Finished)
                    {
                        var elastoFunction = RefItem.GeoFeature.HostArea.OriginalVisual.SupportedFunctions.TryGetItem("EI") as IElastoImageCalculate;
                        if (elastoFunction != null)
                        {
                            // Only the two diameter ends are passed. The average strain is scaled
                            // by 100, so 0.0123 becomes 1.23 before it is rounded to two places.
                            var points = new[] { RefItem.GeoFeature.Points[0], RefItem.GeoFeature.Points[1] };
                            result = elastoFunction.ComputeAverageStrain(RefItem.GeoFeature.HostArea, points) * 100;
                        }
                    }
                    RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(result, 2), Unit.Percentile, true);
                }
            }

            #endregion
        }
    }
}
