/*
 * Implements a freehand trace on top of Polyline. A press starts the trace, each move appends a
 * point, and a second press finishes it; with auto-snap on, returning near the start point also
 * finishes it. OnExecute is a state machine over Waiting, Running and Finished. It creates or
 * resets a TraceLineFeature, adds points and recalculates after every event it consumes.
 * OnUnExecuteOneStep undoes ten points at a time or drops the whole geometry. The two factories
 * push IsClosed and IsAutoSnap parameters into the meta before construction and attach an
 * area-perimeter or a curve-length calculator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class Trace : Polyline
    {
        /// <summary>
        /// Arms the auto-snap close. It turns true once the pointer is more than twice the snap
        /// threshold away from the first point, and only then does a return within the threshold
        /// close the trace. For example, with a threshold of 5 it arms beyond 10 and closes within
        /// 5.
        /// </summary>
        private bool _isSmartMove = false;
        public Trace(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
        }

        protected override bool OnInitialize(PolyLineFeature measuredFeature)
        {
            GeoFeature = measuredFeature;
            // A supplied feature means the measurement already exists, so the item starts
            // Finished; otherwise it waits for a press.
            State = GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;
            return true;
        }

        protected override bool OnExecute(PointInfo args)
        {
            // Returning false means the event was not consumed. That happens for null args, any
            // other state, moves and menu events in Waiting or Finished, and Running events from
            // another visual area.
            if (args != null)
            {
                if (State == ItemStates.Waiting || State == ItemStates.Running || State == ItemStates.Finished)
                {
                    bool isFinish = false;

                    if (State == ItemStates.Finished)
                    {
                        switch (args.Action)
                        {
                            case PointAction.Move:
                            case PointAction.Menu:
                                return false;
                            // A press on a finished trace restarts it. Closedness goes back to
                            // InitialClosed, and the existing feature is kept only when
                            // AllowRepeatedlyMeasure is set. State drops to Waiting so the Waiting
                            // branch below handles the same press as a fresh start.
                            case PointAction.Press:
                                GeoFeature.IsClosed = InitialClosed;
                                Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                                State = ItemStates.Waiting;
                                break;
                        }
                    }

                    if (State == ItemStates.Waiting)
                    {
                        switch (args.Action)
                        {
                            case PointAction.Move:
                            case PointAction.Menu:
                                return false;
                            case PointAction.Press:
                                // A new feature is created when none exists or the press uses
                                // different axis units; otherwise the existing one is emptied and
                                // reused. Either way it starts with two vertices at the press
                                // location.
                                if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit)
                                {
                                    IsClosed = InitialClosed;
                                    GeoFeature = new TraceLineFeature(new List<Point>{args.LogicPoint, args.LogicPoint}, this, args.XUnit,args.YUnit);
                                }
                                else
                                {
                                    GeoFeature.ClearPoints();
                                    GeoFeature.ActivePointIndex = 0;
                                    GeoFeature.AddPoint(args.LogicPoint);
                                    GeoFeature.AddPoint(args.LogicPoint);
                                }
                                // FirstPoint feeds the snap-distance check. HostArea binds the
                                // trace to this visual area, so later Running events from another
                                // area are ignored.
                                FirstPoint = args;
                                GeoFeature.HostArea = args.VisualArea;
                                break;
                        }
                    }
                    else if (State == ItemStates.Running)
                    {
                        if (GeoFeature.HostArea != args.VisualArea)
                        {
                            return false;
                        }
                        switch (args.Action)
                        {
                            case PointAction.Move:
                                // The threshold is read from settings on every move. A threshold
                                // of zero or less disables snapping, as does IsAutoSnap being
                                // false.
                                double threshold = ServiceManager.Instance.GetService<IMeasureService>().Settings.AutoSnapThreshold;

                                if (IsAutoSnap && threshold > 0)
                                {
                                    if (FirstPoint != null)
                                    {
                                        double diff = (FirstPoint.PhyPoint - args.PhyPoint).Length;
                                        // With fewer than three points the arming is cleared, so a
                                        // trace that has just started cannot close immediately.
                                        if (GeoFeature.Points.Count < 3)
                                        {
                                            _isSmartMove = false;
                                        }

                                        if (diff > threshold * 2 && !_isSmartMove)
                                        {
                                            _isSmartMove = true;
                                        }
                                        // Closing marks both item and feature closed and appends
                                        // the first vertex again to close the ring. The break
                                        // skips adding the current pointer point and setting
                                        // ActivePoint.
                                        if (diff < threshold && _isSmartMove)
                                        {
                                            IsClosed = true;
                                            GeoFeature.IsClosed = true;
                                            _isSmartMove = false;
                                            isFinish = true;
                                            GeoFeature.AddPoint(GeoFeature.Points[0]);
                                            GeoFeature.Points[0].SynchToMainMonitorScreen(GeoFeature.HostArea);
                                            break;
                                        }
                                    }                                    
                                    GeoFeature.AddPoint(args.LogicPoint);
                                }
                                else
                                {
                                    GeoFeature.AddPoint(args.LogicPoint);
                                }
                                GeoFeature.ActivePoint = args.LogicPoint;
                                break;
                            case PointAction.Press:
                                isFinish = true;
                                break;
                        }
                    }

                    // Recalculation runs after every consumed event, plain moves included, so the
                    // output tracks the trace live.
                    if (GeoFeature != null) Calculator.Calculate();

                    if (args.Action == PointAction.Press)
                    {
                        // A press in Waiting, including a restarted finished trace, moves to
                        // Running. A press made while already Running has isFinish set and
                        // finishes the trace.
                        if (State == ItemStates.Waiting || State == ItemStates.Finished) State = ItemStates.Running;
                        if (State == ItemStates.Running && isFinish)
                        {
                            State = ItemStates.Finished;
                            FirstPoint = null;
                            if (GeoFeature != null) GeoFeature.ActivePointIndex = -1;
                        }
                    }

                    // A move completes the trace only through the auto-snap close above. Setting
                    // ActivePointIndex to -1 leaves no active vertex.
                    if (args.Action == PointAction.Move && IsClosed && State == ItemStates.Running && isFinish)
                    {
                        State = ItemStates.Finished;
                        FirstPoint = null;
                        if (GeoFeature != null) GeoFeature.ActivePointIndex = -1;
                    }

                    return true;
                }
            }
            return false;
        }

        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                if (State == ItemStates.Finished)
                {
                    GeoFeature.DetachGeometry();
                    GeoFeature = null;
                    // The state returns to Waiting if the item is still selected in Root,
                    // otherwise to Idle.
                    State = (Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                }
                else if (State == ItemStates.Running)
                {
                    // At exactly ten points the whole geometry is dropped instead of trimmed.
                    if (GeoFeature.Points.Count == 10)
                    {
                        GeoFeature.DetachGeometry();
                        GeoFeature = null;
                        State = (Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                    }
                    else
                    {
                        // Trims ten points from the end while the active index is at least ten,
                        // then makes the new last vertex active. For example, 25 points with
                        // active index 24 leave 15. A smaller active index drops the whole trace.
                        if (GeoFeature.ActivePointIndex >= 10)
                        {
                            for (int i = 10; i > 0; i--)
                            {
                                GeoFeature.RemovePoint(GeoFeature.Points.Last());
                            }
                            GeoFeature.ActivePoint = GeoFeature.Points.Last();
                            GeoFeature.ActivePoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                        }
                        else
                        {
                            GeoFeature.DetachGeometry();
                            GeoFeature = null;
                            State = (Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
                        }
                    }
                }
            }
        }

        internal static Trace CreateAreaPerimeter(ItemMeta meta, IMeasureItem parent)
        {
            // Both factories append Root-priority parameters to the caller's meta before
            // construction: area-perimeter traces are closed, curve-length traces open, and both
            // auto-snap. Calling a factory again on the same meta appends the parameters again.
            meta.Args.Add(new MeasureParam(IsClosedKey, "true", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(IsAutoSnapKey, "true", DefinitionPriorityEnum.Root));
            var trace = new Trace(meta, parent);
            trace.Calculator = new AreaPerimeterCal(trace);
            return trace;
        }

        internal static Trace CreateCurveLength(ItemMeta meta, IMeasureItem parent)
        {
            meta.Args.Add(new MeasureParam(IsClosedKey, "false", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(IsAutoSnapKey, "true", DefinitionPriorityEnum.Root));
            var trace = new Trace(meta, parent);
            trace.Calculator = new CurveLengthCal(trace);
            return trace;
        }
    }
}
