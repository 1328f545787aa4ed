/*
 * Draws an ellipse from pointer presses and moves, and computes area, perimeter or volume from it.
 * In Waiting, a press collapses the feature's four points onto the pointer. In Running, moves drag
 * point 1 with a circular outline; a second press switches to point 2 so that moves set the
 * y-axis, and a third press finishes. A press on a point of a finished ellipse re-edits only that
 * point. After each event that is not rejected early and that leaves a four-point feature, the
 * calculator chosen by the factory methods runs.
 */
using System;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// 椭圆
    /// </summary>
    public class Ellipse : GeoItem<EllipseFeature>
    {
        public Ellipse(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        { }

        /// <summary>
        /// Stores the given feature, which may be null. A feature makes the item start Finished,
        /// while null makes it wait for the first press.
        /// </summary>
        protected override bool OnInitialize(EllipseFeature measuredFeature)
        {
            GeoFeature = measuredFeature;
            State = GeoFeature == null ? ItemStates.Waiting : ItemStates.Finished;

            CaliperExtension.ShowCaliper();
            return true;
        }

        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            // The rebuilt feature carries only the given values: its four points sit at the origin
            // and its units are None, so its geometry reads as zero size.
            EllipseFeature feature = new EllipseFeature(new Point(), this, Unit.None, Unit.None);
            foreach (var kvp in values)
            {
                feature.Values[kvp.Key] = kvp.Value;
            }

            return feature;
        }


        /// <summary>
        /// Hit test for grabbing a point. Points closer than 0.5 count as equal, so (10,10) and
        /// (10.3,10.3), about 0.42 apart, match.
        /// </summary>
        public new bool IsPointsAlmostEqual(Point pt1, Point pt2)
        {
            return (pt1 - pt2).Length < 0.5;
        }

        protected override bool OnExecute(PointInfo args)
        {
            if (args == null)
                return false;
            if (State == ItemStates.Finished)
            {
                switch (args.Action)
                {
                    case PointAction.MOVE:
                    case PointAction.UP:
                        return false;
                    case PointAction.DOWN:
                        if (GeoFeature != null)
                        {
                            // The first point within reach wins, in index order from 0 to 3.
                            // ReEditing then makes the next press finish after moving only that
                            // point.
                            for (int i = 0; i < GeoFeature.Points.Count; i++)
                            {
                                var pt = GeoFeature.Points[i];
                                if (IsPointsAlmostEqual(pt, args.LogicPoint))
                                {
                                    State = ItemStates.Running;
                                    GeoFeature.ReEditing = true;
                                    GeoFeature.ActivePointIndex = i;
                                    CaliperExtension.HideCaliper();
                                    return true;
                                }
                            }
                        }

                        // A press away from every point starts a new ellipse, and the Waiting
                        // branch below then handles this same press.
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
                        // Units that differ from the pointer's force a new feature; otherwise the
                        // old feature's points collapse onto the press.
                        if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit)
                        {
                            GeoFeature = new EllipseFeature(args.LogicPoint, this, args.XUnit, args.YUnit);
                        }
                        else
                        {
                            GeoFeature.Edit(args.LogicPoint);
                        }
                        GeoFeature.ActivePointIndex = 1;
                        GeoFeature.HostArea = args.VisualArea;

                        CaliperExtension.HideCaliper();
                        State = ItemStates.Running;

                        break;
                }
            }
            else if (State == ItemStates.Running)
            {

                // While Running, events from a visual area other than the one where the drawing
                // started are rejected.
                if (GeoFeature != null && GeoFeature.HostArea != args.VisualArea)
                {
                    return false;
                }

                switch (args.Action)
                {
                    case PointAction.MOVE:
                        // During a first drawing ReEditing is false, so dragging point 0 or 1
                        // keeps the outline circular. While re-editing, the current y-axis half
                        // length is kept instead.
                        GeoFeature.AdjustPoints(args.ContainerBound, args.LogicPoint, GeoFeature.ReEditing);
                        break;
                    case PointAction.UP:
                        return false;
                    case PointAction.DOWN:
                        // A re-edit ends on the press that follows the grab, after one last
                        // adjustment of the grabbed point.
                        if (GeoFeature.ReEditing)
                        {
                            GeoFeature.AdjustPoints(args.ContainerBound, args.LogicPoint, GeoFeature.ReEditing);
                            PointExtension.SynchToMainMonitorScreen(GeoFeature.Points[GeoFeature.ActivePointIndex], args.VisualArea);

                            GeoFeature.ActivePointIndex = -1;
                            GeoFeature.ReEditing = false;
                            State = ItemStates.Finished;
                            CaliperExtension.ShowCaliper();
                        }
                        else if (GeoFeature.ActivePointIndex == 1)
                        {
                            // Second press of a new drawing: the x-axis is fixed and point 2
                            // becomes active, so later moves set the y-axis from the pointer's
                            // distance to the x-axis line.
                            GeoFeature.AdjustPoints(args.ContainerBound, args.LogicPoint, GeoFeature.ReEditing);
                            GeoFeature.ActivePointIndex = 2;
                            PointExtension.SynchToMainMonitorScreen(GeoFeature.Points[2], args.VisualArea);
                        }
                        else if (GeoFeature.ActivePointIndex == 2)
                        {
                            // The third press finishes without any further adjustment, keeping the
                            // y-axis set by the last move.
                            PointExtension.SynchToMainMonitorScreen(GeoFeature.Points[GeoFeature.ActivePointIndex], args.VisualArea);
                            GeoFeature.ActivePointIndex = -1;
                            GeoFeature.ReEditing = false;
                            State = ItemStates.Finished;
                            CaliperExtension.ShowCaliper();
                        }
                        break;
                }
            }

            // The calculator runs only for a full four-point feature, which a feature emptied by
            // ClearPoints lacks.
            if (GeoFeature != null && GeoFeature.Points.Count == 4)
                Calculator.Calculate();

            return true;
        }

        protected override void OnUnExecuteOneStep()
        {
            // One undo step removes the whole ellipse at any stage of drawing, returning to
            // Waiting when the item is still selected and to Idle otherwise.
            if (GeoFeature != null)
            {
                GeoFeature.DetachGeometry();
            }
            GeoFeature = null;
            State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
        }

        #region variable mesaure

        protected internal override void OnDeActivate()
        {
            // Clears re-edit mode so that a re-edit interrupted by deactivation does not carry
            // over.
            if (GeoFeature != null)
                GeoFeature.ReEditing = false;
            base.OnDeActivate();
        }

        #endregion

        #region Create functions

        internal static Ellipse CreateAreaPerimeter(ItemMeta meta, IMeasureItem parent)
        {
            Ellipse ellipse = new Ellipse(meta, parent);
            ellipse.Calculator = new AreaPerimeterCal(ellipse);
            return ellipse;
        }

        internal static Ellipse CreateVolume(ItemMeta meta, IMeasureItem parent)
        {
            Ellipse ellipse = new Ellipse(meta, parent);
            ellipse.Calculator = new VolumeEllipseCal(ellipse);
            return ellipse;
        }
        #endregion

        internal class VolumeEllipseCal : VolumeCalBase<Ellipse>
        {
            public VolumeEllipseCal(Ellipse ellipse)
                : base(ellipse)
            {
            }
            internal VolumeEllipseCal() { }

            /// <summary>
            /// Ellipsoid volume pi/6 times a times b squared, with the longer axis as a and the
            /// shorter axis used twice. For example, axes 4 and 2 give about 8.38. The unit is cubic
            /// pixels for pixel input and cubic centimetres otherwise, as for the area.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature != null)
                {
                    double length = RefItem.GeoFeature.XAxisLength;
                    double width = RefItem.GeoFeature.YAxisLength;

                    double a = Math.Max(length, width);
                    double b = Math.Min(length, width);
                    double result = Convert.ToDouble(Math.PI) / 6 * a * b * b;
                    RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(result, GetResultDigits(PrimaryOutput)), RefItem.GeoFeature.XUnit == Unit.Pixel ? Unit.CubicPixel : Unit.CubicCentiMeter, true);

                }
            }
        }

        internal class AreaPerimeterCal : AreaPerimeterCalBase<Ellipse>
        {
            public AreaPerimeterCal(Ellipse ellipse)
                : base(ellipse)
            {
            }
            internal AreaPerimeterCal() { }

            protected override void OnCalculate()
            {
                // Values are cleared first, so only the Area and Perimeter outputs listed in
                // Outputs remain on the feature.
                RefItem.GeoFeature.Values.Clear();

                foreach (OutputItem item in this.Outputs)
                {
                    if (string.Equals(item.Name, "Area"))
                    {
                        // Both results are cast to float and rounded with the digits of the
                        // primary output; radii 3 and 2 give an area of about 18.85.
                        float area = (float)RefItem.GeoFeature.Area;
                        RefItem.GeoFeature.UpdateValue(item, RoundValue(area, GetResultDigits(PrimaryOutput)), RefItem.GeoFeature.XUnit == Unit.Pixel ? Unit.SquarePixel : Unit.SquareCentiMeter, true);
                    }
                    else if (string.Equals(item.Name, "Perimeter"))
                    {
                        // The perimeter comes from Circumference, about 16.57 for radii 3 and 2,
                        // and is stated in the x-axis unit.
                        float perimeter = (float)RefItem.GeoFeature.Circumference;
                        RefItem.GeoFeature.UpdateValue(item, RoundValue(perimeter, GetResultDigits(PrimaryOutput)), RefItem.GeoFeature.XUnit, true);
                    }
                }
            }
        }
    }
}
