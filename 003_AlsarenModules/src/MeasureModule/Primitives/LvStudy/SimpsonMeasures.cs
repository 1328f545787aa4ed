/*
 * Two measurement items build a Simpson path outline of the left ventricle from pointer events and
 * recalculate it through the attached Calculator after each handled event. Each class runs a state
 * machine over ItemStates (Waiting, Running, Finished) together with LvSimpsonStep, which tracks
 * how far the spline has progressed. SimpsonTrace builds the outline by hand: a click starts it,
 * mouse moves add points, one click fixes the spline and a further click places its end point.
 * SimpsonAutoTrace takes two clicked base points and asks the visual's AutoEFFunction for an
 * outline, which the user can then edit through control points. Each class's undo either discards
 * the whole geometry or steps back through its input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using System.Windows;
using Alsaren.Modules.RenderModule;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    #region Simpson

    /// <summary>
    /// Calculate left ventricle volume with method of trace
    /// </summary>
    class SimpsonTrace : SimpsonPath
    {
        #region Construction

        /// <summary>
        /// Only stores the arguments; Create is the path that also attaches the Calculator that
        /// OnExecute relies on.
        /// </summary>
        public SimpsonTrace(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent)
        {
        }
        #endregion
        #region Override
        /// <summary>
        /// Returns false for events it ignores, so the caller can tell whether this item handled
        /// the point; all other events end in a recalculation and return true.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (args == null)
                return false;

            // Idle and any other state take no input; the item must be selected (Waiting) or
            // mid-measure.
            if (this.State != ItemStates.Waiting && this.State != ItemStates.Running && this.State != ItemStates.Finished)
                return false;
            // After a finished trace, moves and wheel are ignored, while a click resets to Waiting
            // and falls through to the Waiting block below in the same call, so that click also
            // starts the new trace.
            if (this.State == ItemStates.Finished)
            {
                switch (args.Action)
                {
                    case PointAction.MouseMove:
                    case PointAction.MouseWheel:
                        return false;
                    case PointAction.SingleClick:
                        // The current geometry is passed to Initialize only when repeated
                        // measuring is allowed; otherwise null is passed.
                        this.Initialize(this.AllowRepeatedlyMeasure ? this.GeoFeature : null);
                        this.State = ItemStates.Waiting;
                        this.LvSimpsonStep = LvSimpsonStep.None;
                        break;
                }
            }
            if (this.State == ItemStates.Waiting)
            {
                switch (args.Action)
                {
                    case PointAction.MouseMove:
                        return false;
                    case PointAction.SingleClick:
                        //Do not care fromSource, because it must be left button if SingleClick is triggered
                        if (this.GeoFeature == null || this.GeoFeature.XUnit != args.XUnit || this.GeoFeature.YUnit != args.YUnit)
                        {
                            // The path starts with the click point twice, so a start and an end
                            // point exist from the first click.
                            this.GeoFeature = new SimpsonPathFeature(
                                new List<Point>() { args.LogicPoint, args.LogicPoint },
                                this,
                                args.XUnit,
                                args.YUnit);
                        }
                        else
                        {
                            // Reuse resets the points, center line point and active index to the
                            // same two-point start as a new feature.
                            this.GeoFeature.ClearPoints();
                            this.GeoFeature.CenterLineMovablePoint = PointExtension.Empty;
                            this.GeoFeature.ActivePointIndex = 0;
                            this.GeoFeature.AddPoint(args.LogicPoint);
                            this.GeoFeature.AddPoint(args.LogicPoint);
                        }
                        this.FirstPoint = args;
                        this.GeoFeature.HostArea = args.VisualArea;
                        // The caliper stays hidden while tracing and is shown again when the end
                        // point is placed or the measure is undone.
                        CaliperExtension.HideCaliper();
                        break;
                    case PointAction.MouseWheel:
                        return false;
                }
            }

            else if (this.State == ItemStates.Running)
            {
                // Input from a different visual area than the one the trace started in is rejected
                // without recalculating.
                if (!object.ReferenceEquals(this.GeoFeature.HostArea, args.VisualArea))
                {
                    return false;
                }
                switch (args.Action)
                {
                    case PointAction.MouseMove:
                        // Before the spline is fixed, each move appends a point unless
                        // FinishedIfSmartMove returns true; after it is fixed, moves only drag the
                        // end point.
                        if (this.LvSimpsonStep == LvSimpsonStep.SplineCompleted)
                        {
                            this.GeoFeature.AdjustEndPoint(args.LogicPoint);
                        }
                        else if (!FinishedIfSmartMove(args))
                        {
                            this.GeoFeature.AddPoint(args.LogicPoint);
                            this.GeoFeature.ActivePointIndex = 1;
                        }
                        break;
                    // Clicks in Running go in two stages: the first fixes the spline
                    // (SplineCompleted), the second places the end point and marks Done.
                    case PointAction.SingleClick:
                        if (this.LvSimpsonStep == LvSimpsonStep.SplineCompleted)
                        {
                            this.GeoFeature.AdjustEndPoint(args.LogicPoint);
                            this.LvSimpsonStep = LvSimpsonStep.Done;
                            CaliperExtension.ShowCaliper();
                        }
                        else
                        {
                            this.LvSimpsonStep = LvSimpsonStep.SplineCompleted;
                            this.GeoFeature.FixedSpline();
                        }
                        break;
                }

            }

            if (this.GeoFeature != null)
            {
                this.Calculator.Calculate();
            }

            // A click in Waiting moves the item to Running; clicks while Running hand over to
            // UpdateStatus, which turns Done into Finished.
            if (args.Action == PointAction.SingleClick)
            {
                if (this.State == ItemStates.Waiting || this.State == ItemStates.Finished)
                {
                    this.State = ItemStates.Running;
                }
                else if (this.State == ItemStates.Running)
                {
                    this.UpdateStatus();
                }
            }

            // Moves also call UpdateStatus so that, after SplineCompleted, the active point index
            // stays on the end point.
            if (args.Action == PointAction.MouseMove && this.State == ItemStates.Running)
            {
                this.UpdateStatus();
            }

            return true;
        }

        /// <summary>
        /// Undo drops the whole geometry once the spline is fixed or the measure is finished; while
        /// still tracing it removes points ten at a time.
        /// </summary>
        protected override void OnUnExecuteOneStep()
        {
            if (this.GeoFeature == null)
                return;

            if (this.State == ItemStates.Finished || this.LvSimpsonStep == LvSimpsonStep.SplineCompleted)
            {
                this.GeoFeature.DetachGeometry();
                this.GeoFeature = null;
                // The item returns to Waiting only if it is still the root's selected item,
                // otherwise it goes Idle.
                this.State = (this.Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                CaliperExtension.ShowCaliper();
                this.LvSimpsonStep = LvSimpsonStep.None;
            }
            else if (this.State == ItemStates.Running)
            {
                // The threshold is the two start points plus eight traced points; with 10 or fewer
                // points, removing ten would leave no usable path, so the geometry is discarded
                // instead.
                if (this.GeoFeature.Points.Count <= 2 + 8)
                {
                    this.GeoFeature.DetachGeometry();
                    this.GeoFeature = null;
                    this.State = (this.Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                    CaliperExtension.ShowCaliper();
                    return;
                }
                //remove the last 10 points
                for (int X = 1; X <= 10; ++X)
                {
                    GeoFeature.RemovePoint(GeoFeature.Points.Last());
                }
                GeoFeature.ActivePoint = GeoFeature.Points.Last();
                // The cursor is moved back to the new last point on screen so tracing continues
                // from there.
                PointExtension.SynchToMainMonitorScreen(this.GeoFeature.ActivePoint, this.GeoFeature.HostArea);
            }



        }

        protected override void UpdateStatus()
        {
            // SplineCompleted clears FirstPoint and makes index 2 active for end-point dragging;
            // Done sets Finished and clears the active index with -1.
            switch (this.LvSimpsonStep)
            {
                case LvSimpsonStep.SplineCompleted:
                    this.FirstPoint = null;
                    if (this.GeoFeature != null)
                    {
                        this.GeoFeature.ActivePointIndex = 2;
                    }
                    break;
                case LvSimpsonStep.Done:
                    this.State = ItemStates.Finished;
                    if (this.GeoFeature != null)
                    {
                        this.GeoFeature.ActivePointIndex = -1;
                    }
                    break;
            }
        }
        /// <summary>
        /// Throws ArgumentException for a null meta or one whose BaseType is not SimpsonTrace; the
        /// attached SimpsonPathCal is what OnExecute calls after each event.
        /// </summary>
        internal static SimpsonTrace Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.SimpsonTrace)
            {
                throw new ArgumentException();
            }
            SimpsonTrace t = new SimpsonTrace(meta, parent);
            t.Calculator = new SimpsonPath.SimpsonPathCal(t);
            return t;
        }
        #endregion
    }
    /// <summary>
    /// Calculate left ventricle volume with method of auto track
    /// </summary>
    class SimpsonAutoTrace : SimpsonPath
    {
        #region Construction

        /// <summary>
        /// The parent may be omitted here, unlike SimpsonTrace.
        /// </summary>
        public SimpsonAutoTrace(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        { }
        #endregion
        #region Override
        /// <summary>
        /// Returns false only for ignored events; any other event returns true after a
        /// recalculation, even when a step stops early through break.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (args == null)
                return false;

            if (this.State != ItemStates.Waiting && this.State != ItemStates.Running && this.State != ItemStates.Finished)
                return false;
            // Same restart rule as SimpsonTrace: a click after Finished resets and then falls
            // through into the Waiting block.
            if (this.State == ItemStates.Finished)
            {
                switch (args.Action)
                {
                    case PointAction.MouseMove:
                    case PointAction.MouseWheel:
                        return false;
                    case PointAction.SingleClick:
                        this.Initialize(this.AllowRepeatedlyMeasure ? this.GeoFeature : null);
                        this.State = ItemStates.Waiting;
                        this.LvSimpsonStep = LvSimpsonStep.None;
                        break;
                }
            }
            if (this.State == ItemStates.Waiting)
            {
                switch (args.Action)
                {
                    case PointAction.MouseMove:
                        return false;
                    case PointAction.SingleClick:
                        // The first click only records LeftPoint; the geometry starts with no
                        // points, because the outline comes from the auto measure.
                        if (this.GeoFeature == null || this.GeoFeature.XUnit != args.XUnit || this.GeoFeature.YUnit != args.YUnit)
                        {
                            this.GeoFeature = new SimpsonPathFeature(
                                new List<Point>(),
                                this,
                                args.XUnit,
                                args.YUnit);
                            this.GeoFeature.LeftPoint = args.LogicPoint;
                        }
                        else
                        {
                            // Reuse clears every anchor and the control point editing state so no
                            // leftover from the previous outline reaches the auto measure.
                            this.GeoFeature.ClearPoints();
                            this.GeoFeature.CenterLineMovablePoint = PointExtension.Empty;
                            this.GeoFeature.ApexPoint = PointExtension.Empty;
                            this.GeoFeature.RightPoint = PointExtension.Empty;
                            this.GeoFeature.LeftPoint = args.LogicPoint;
                            this.GeoFeature.MoveBasedPoint = PointExtension.Empty;
                            this.GeoFeature.MovablePointsInfo = new MovablePointsInfo();
                        }
                        this.FirstPoint = args;
                        this.GeoFeature.HostArea = args.VisualArea;
                        // Unlike SimpsonTrace, the state changes to Running here, inside the
                        // Waiting branch.
                        this.State = ItemStates.Running;
                        break;
                    case PointAction.MouseWheel:
                        return false;
                }
            }

            else if (this.State == ItemStates.Running)
            {
                // Events from another visual area are rejected without recalculating.
                if (!object.ReferenceEquals(this.GeoFeature.HostArea, args.VisualArea))
                {
                    return false;
                }
                switch (args.Action)
                {
                    case PointAction.SingleClick:
                        {
                            // LeftPoint is normally set by the Waiting click, but undo can clear
                            // it while the item stays Running, so this branch lets the next click
                            // refill it before RightPoint.
                            if (PointExtension.IsEmpty(this.GeoFeature.LeftPoint))
                            {
                                this.GeoFeature.LeftPoint = args.LogicPoint;
                            }
                            else if (PointExtension.IsEmpty(this.GeoFeature.RightPoint))
                            {
                                this.GeoFeature.RightPoint = args.LogicPoint;
                            }

                            // Nothing further happens until both base points exist. Example: the
                            // first click sets Left, the second sets Right and runs the auto
                            // measure in the same call.
                            if (PointExtension.IsEmpty(this.GeoFeature.RightPoint) || PointExtension.IsEmpty(this.GeoFeature.LeftPoint))
                                break;

                            // If the function is missing or its result is rejected, the step stays
                            // None, so each later click retries with the same two points.
                            if (this.LvSimpsonStep == LvSimpsonStep.None)
                            {
                                var function = this.GeoFeature.HostArea.OriginalVisual.SupportedFunctions.TryGetItem("AutoEFFunction") as AutoEFFunction;
                                if (function == null)
                                    break;

                                // The placement passes the host area, the apex-base segment
                                // setting from the record parameters and the two base points, left
                                // first.
                                AutoMeasurePlacement param = new AutoMeasurePlacement(this.GeoFeature.HostArea, DataManager.Infrastructure.RecordParams.ApexBaseSeg, new Point[] { this.GeoFeature.LeftPoint, this.GeoFeature.RightPoint });
                                AutoMeasureResult result = function.Calculate(param);

                                // The result must hold exactly two geometries: the first with one
                                // point, which becomes the end point, and the second with more
                                // than three points, which becomes the outline.
                                if (result == null ||
                                    result.Values == null ||
                                    result.Geometries == null ||
                                    result.Geometries.Count != 2 ||
                                    result.Geometries[0].Points == null ||
                                    result.Geometries[0].Points.Length != 1 ||
                                    result.Geometries[1].Points == null ||
                                    result.Geometries[1].Points.Length <= 3)
                                    break;

                                // The points are replaced inside the scope returned by
                                // LockOnPointsChanged, and that scope ends before FixedSpline runs
                                // on the full new outline.
                                using (GeoFeature.LockOnPointsChanged())
                                {
                                    this.GeoFeature.ClearPoints();
                                    foreach (var point in result.Geometries[1].Points)
                                    {
                                        this.GeoFeature.AddPoint(point);
                                    }

                                }
                                this.GeoFeature.FixedSpline();
                                this.GeoFeature.AdjustEndPoint(result.Geometries[0].Points[0]);
                                // The on-screen cursor is moved to the returned end point.
                                PointExtension.SynchToMainMonitorScreen(result.Geometries[0].Points[0], this.GeoFeature.HostArea);
                                this.LvSimpsonStep = LvSimpsonStep.SplineBeginEdit;
                                break;
                            }
                            // Clicks alternate between choosing a control point (SplineBeginEdit
                            // to SplineEditing) and dropping it at the click (SplineEditing back
                            // to SplineBeginEdit).
                            if (this.LvSimpsonStep == LvSimpsonStep.SplineBeginEdit)
                            {
                                GeoFeature.ChooseControlPoint(args.LogicPoint);
                                GeoFeature.FixedSpline();
                                this.LvSimpsonStep = LvSimpsonStep.SplineEditing;
                                break;
                            }
                            if (this.LvSimpsonStep == LvSimpsonStep.SplineEditing)
                            {
                                this.GeoFeature.UpdateControlPoints(args.LogicPoint);
                                this.GeoFeature.FixedSpline();
                                // The movable point state is reset after each drop so the next
                                // choose starts fresh.
                                this.GeoFeature.MovablePointsInfo = new MovablePointsInfo();
                                this.LvSimpsonStep = LvSimpsonStep.SplineBeginEdit;
                            }

                        }
                        break;
                    case PointAction.MouseMove:
                        {
                            // In SplineBeginEdit a move only chooses a control point; in
                            // SplineEditing it moves the chosen point and refits the spline.
                            if (this.LvSimpsonStep == LvSimpsonStep.SplineBeginEdit)
                            {
                                GeoFeature.ChooseControlPoint(args.LogicPoint);
                            }
                            if (this.LvSimpsonStep != LvSimpsonStep.SplineEditing)
                                break;
                            GeoFeature.UpdateControlPoints(args.LogicPoint);
                            GeoFeature.FixedSpline();
                            break;
                        }
                    case PointAction.ContextMenuClicked:
                        {
                            // The context menu finishes the measure only if the outline has more
                            // than three points; otherwise the event does nothing but still
                            // recalculates and returns true.
                            if (GeoFeature.Points.Count > 3)
                            {
                                // The step passes through SplineCompleted to Done within this
                                // call; the anchors and editing state are then cleared, and only
                                // the fitted path is kept.
                                this.LvSimpsonStep = LvSimpsonStep.SplineCompleted;
                                this.GeoFeature.UpdateControlPoints(args.LogicPoint);
                                this.GeoFeature.FixedSpline();
                                this.LvSimpsonStep = LvSimpsonStep.Done;
                                this.State = ItemStates.Finished;
                                this.GeoFeature.LeftPoint = PointExtension.Empty;
                                this.GeoFeature.RightPoint = PointExtension.Empty;
                                this.GeoFeature.ApexPoint = PointExtension.Empty;
                                this.GeoFeature.MoveBasedPoint = PointExtension.Empty;
                                this.GeoFeature.MovablePointsInfo = null;
                            }
                        }
                        break;
                }

            }

            if (this.GeoFeature != null)
            {
                this.Calculator.Calculate();
            }
            return true;
        }

        /// <summary>
        /// Once an auto outline exists (any spline step) or the measure is finished, undo discards
        /// the whole geometry; before that it clears one base point at a time.
        /// </summary>
        protected override void OnUnExecuteOneStep()
        {
            if (this.GeoFeature == null)
                return;

            if (this.State == ItemStates.Finished || this.LvSimpsonStep == LvSimpsonStep.SplineCompleted || this.LvSimpsonStep == LvSimpsonStep.SplineBeginEdit || this.LvSimpsonStep == LvSimpsonStep.SplineEditing)
            {
                this.GeoFeature.DetachGeometry();
                this.GeoFeature = null;
                // The item returns to Waiting only if it is still the root's selected item,
                // otherwise it goes Idle.
                this.State = (this.Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                this.LvSimpsonStep = LvSimpsonStep.None;
            }
            else if (this.State == ItemStates.Running)
            {
                // Anchors are cleared newest first: apex, then right, then left. Example: with
                // Left and Right set but no AutoEFFunction, one undo clears Right and the next
                // click sets it again.
                if (!PointExtension.IsEmpty(this.GeoFeature.ApexPoint))
                {
                    this.GeoFeature.ApexPoint = PointExtension.Empty;
                }
                else if (!PointExtension.IsEmpty(this.GeoFeature.RightPoint))
                {
                    this.GeoFeature.RightPoint = PointExtension.Empty;
                }
                else if (!PointExtension.IsEmpty(this.GeoFeature.LeftPoint))
                {
                    this.GeoFeature.LeftPoint = PointExtension.Empty;
                }
                // The state stays Running even after LeftPoint is cleared, which is why the click
                // handler can refill LeftPoint.
                this.LvSimpsonStep = LvSimpsonStep.None;
            }
        }

        /// <summary>
        /// Empty because OnExecute sets the state and step directly in this class.
        /// </summary>
        protected override void UpdateStatus()
        {

        }
        /// <summary>
        /// Throws ArgumentException unless meta is non-null with BaseType SimpsonAutoTrace; it
        /// shares the same SimpsonPathCal calculator type as SimpsonTrace.
        /// </summary>
        internal static SimpsonAutoTrace Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.SimpsonAutoTrace)
            {
                throw new ArgumentException();
            }
            SimpsonAutoTrace t = new SimpsonAutoTrace(meta, parent);
            t.Calculator = new SimpsonPath.SimpsonPathCal(t);
            return t;
        }
        #endregion
    }
    #endregion
}
