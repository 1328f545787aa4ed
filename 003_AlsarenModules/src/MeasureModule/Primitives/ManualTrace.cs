/*
 * Implements a freehand trace measurement whose ManualTraceFeature collects one point per mouse
 * move between a starting click and a finishing click. OnExecute runs a three-state cycle. A click
 * in Waiting or Finished creates or clears the feature and enters Running, moves in Running append
 * points, and the next click appends a last point and sets Finished. After each handled event the
 * calculator records the ManualTrace output. Undo removes the whole trace or, in some running
 * cases, drops the last ten points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Extensions;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Calculators;
using System.Windows;
using Alsaren.Modules.RenderModule;
using Alsaren.Models.Base.Modes;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// 包含一个或多个点的组件.
    /// </summary>
    public class ManualTrace : GeoItem<ManualTraceFeature>
    {
        /// <summary>
        /// Gets a value indicating whether this feature is a closed polyline.
        /// </summary>
        public bool IsClosed { get; protected set; }

        /// <summary>
        /// Gets or sets the max count of the points on the geo feature.
        /// </summary>
        public double MaxPointsCount { get; protected set; }

        /// <summary>
        /// Gets or sets the Spline tension for the instance.
        /// </summary>
        public double SplineTension { get; protected set; }

        #region Constructor and Factory

        public ManualTrace(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {

        }

        #endregion

        protected override bool OnInitialize(ManualTraceFeature measuredFeature)
        {
            GeoFeature = measuredFeature;
            // A supplied feature is treated as a completed trace; null waits for a starting click.
            State = GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;

            return true;
        }

        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            // Builds a feature with no points and None units that only carries the given values.
            var result = new ManualTraceFeature(Enumerable.Empty<Point>(), this, Unit.None, Unit.None);
            // put related measure values into measured feature's value structure.
            foreach (var kvp in values)
            {
                result.Values[kvp.Key] = kvp.Value;
            }


            return result;
        }

        /// <summary>
        /// Returns false for null input, for states other than Waiting, Running and Finished, for
        /// moves and right clicks outside Running, and for events from another visual area while
        /// Running. Every other event returns true after the calculator has run.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (args != null)
            {
                if (State == ItemStates.Waiting || State == ItemStates.Running || State == ItemStates.Finished)
                {
                    bool finish = false;

                    if (State == ItemStates.Finished)
                    {
                        switch (args.Action)
                        {
                            case PointAction.MouseMove:
                            case PointAction.MouseRightClick:
                                return false;
                            case PointAction.Click:
                                // A click on a finished trace restarts it: with repeated measuring
                                // allowed the old feature is reused, otherwise it is dropped, and
                                // execution continues into the Waiting branch below.
                                Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);

                                State = ItemStates.Waiting;
                                break;
                        }
                    }

                    if (State == ItemStates.Waiting)
                    {
                        switch (args.Action)
                        {
                            case PointAction.Click:
                                {
                                    // A new feature is created when none exists or when the
                                    // event's axis units differ from the feature's, and it starts
                                    // with the click point twice; a reused feature is emptied
                                    // instead.
                                    if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit)
                                    {
                                        GeoFeature = new ManualTraceFeature(new List<Point>() { args.LogicPoint, args.LogicPoint }, this, args.XUnit, args.YUnit);
                                    }
                                    else
                                    {
                                        GeoFeature.ClearPoints();
                                        GeoFeature.ActivePointIndex = 0;
                                    }

                                    GeoFeature.HostArea = args.VisualArea;
                                }
                                break;
                            case PointAction.MouseMove:
                            case PointAction.MouseRightClick:
                                return false;
                        }
                    }
                    else if (State == ItemStates.Running)
                    {
                        // Events from a visual area other than the trace's host area are ignored.
                        if (GeoFeature.HostArea != args.VisualArea)
                        {
                            return false;
                        }
                        switch (args.Action)
                        {
                            case PointAction.MouseMove:
                                GeoFeature.AddPoint(args.LogicPoint);
                                GeoFeature.ActivePoint = args.LogicPoint;
                                break;
                            case PointAction.Click:
                                // The finishing click still adds its own point before the state
                                // changes.
                                finish = true;
                                GeoFeature.AddPoint(args.LogicPoint);
                                GeoFeature.ActivePoint = args.LogicPoint;
                                break;
                        }
                    }

                    if (GeoFeature != null && Calculator != null)
                    {
                        Calculator.Calculate();
                    }

                    // only click actions trigger
                    if (args.Action == PointAction.Click)
                    {
                        // A click from Waiting, including a restart from Finished, starts the
                        // trace. Example: a click at P gives points [P, P] and Running; two moves
                        // add Q and R; the next click adds S and sets Finished with points [P, P,
                        // Q, R, S].
                        if (State == ItemStates.Waiting || State == ItemStates.Finished)
                        {
                            State = ItemStates.Running;
                        }
                        if (State == ItemStates.Running && finish)
                        {
                            State = ItemStates.Finished;
                            if (GeoFeature != null)
                            {
                                // -1 marks that no point is being edited; the ActivePoint accessor
                                // throws while the index is -1.
                                GeoFeature.ActivePointIndex = -1;
                            }
                        }
                    }

                    return true;
                }
            }
            return false;
        }

        internal static ManualTrace Create(ItemMeta meta, IMeasureItem parent)
        {
            // Only a meta of another base type is rejected here; a null meta goes on to the
            // constructor.
            if (meta != null && meta.BaseType != MeasureTypes.ManualTrace)
            {
                throw new ArgumentException();
            }

            var measureItem = new ManualTrace(meta, parent);
            measureItem.Calculator = new ManualTraceCal(measureItem);
            return measureItem;
        }

        /// <summary>
        /// Has no effect when there is no feature, or in states other than Finished and Running.
        /// </summary>
        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                //完成态，撤销，清除
                if (State == ItemStates.Finished)
                {
                    GeoFeature.DetachGeometry();
                    GeoFeature = null;
                    State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                }
                else if (State == ItemStates.Running)
                {
                    // A running trace of exactly ten points is discarded as a whole.
                    if (GeoFeature.Points.Count == 10)
                    {
                        GeoFeature.DetachGeometry();
                        GeoFeature = null;
                        State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                        return;
                    }
                    else if (GeoFeature.ActivePointIndex >= 10)
                    {
                        // 回退时移除一组。每组10个点
                        // The trace is rebuilt from the points before the last group, so the
                        // removed points are always the trailing ones.
                        var remaining = GeoFeature.Points.Take(GeoFeature.Points.Count - 10).ToList();
                        // Example: 25 points with the active index at 24 keep the first 15;
                        // re-adding them moves the active index to 14.
                        GeoFeature.ClearPoints();
                        foreach (var point in remaining)
                        {
                            GeoFeature.AddPoint(point);
                        }
                        GeoFeature.ActivePoint = GeoFeature.Points.Last();
                        GeoFeature.ActivePoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                        return;
                    }
                    else
                    {
                        // An active index below 10, with a count other than 10, also discards the
                        // whole trace, for example a trace of 6 points.
                        GeoFeature.DetachGeometry();
                        GeoFeature = null;
                        State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                    }
                    return;
                }
            }
        }

        #region Calculator

        /// <summary>
        /// Gives the trace a single output, ManualTrace, whose value is set to an empty string, so
        /// the output appears in the feature's values without a numeric result.
        /// </summary>
        internal class ManualTraceCal : Calculator<ManualTrace>
        {
            public ManualTraceCal(ManualTrace traceLine)
                : base(traceLine)
            {
            }

            internal ManualTraceCal() { }

            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { "ManualTrace" };
                }
            }

            protected override void OnCalculate()
            {
                if (RefItem != null && RefItem.Feature != null)
                {
                    RefItem.Feature.UpdateValue(PrimaryOutput, String.Empty);
                }
            }
        }

        #endregion
    }
}
