/*
 * Builds Simpson-method left-ventricle volume measurements. A biplane item holds four
 * MultiSimpsonPath children (two-chamber and four-chamber views, at diastole and systole), and a
 * single-plane item holds two. Their calculators read the SimpsonPathFeature of each child's
 * working method, taking its center-line length and its splitter lengths, and pass them to
 * LvSimsonVolume with 20 disks. SimpsonPath is the tracing item: OnExecute runs a state machine
 * over ItemStates (Waiting, Running, Finished) together with the LvSimpsonStep sub-step (None,
 * SplineCompleted, Done). It collects clicked points, closes them into a spline, adjusts the end
 * point and recalculates Area and L after each handled event. Each factory checks the meta's base
 * type before building the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    public class LvStudySimpson : ProtocolItem
    {
        /// <summary>
        /// These keys select the child metas used to build the four view paths.
        /// </summary>
        public static readonly string A2CLvedvKey = "A2C LVEdV";
        public static readonly string A2CLvesvKey = "A2C LVESV";
        public static readonly string A4CLvedvKey = "A4C LVEdV";
        public static readonly string A4CLvesvKey = "A4C LVESV";


        public MultiSimpsonPath A2CLvedv { get; private set; }
        public MultiSimpsonPath A2CLvesv { get; private set; }
        public MultiSimpsonPath A4CLvedv { get; private set; }
        public MultiSimpsonPath A4CLvesv { get; private set; }
        public LvStudySimpson(ItemMeta meta, IMeasureItem parent) : base(meta, false, parent)
        {
            // A child that CreateItem does not produce as a MultiSimpsonPath stays null and is not
            // added; the calculator then returns NaN for any volume that needs it.
            A2CLvedv = meta.ChildItems[A2CLvedvKey].CreateItem(this) as MultiSimpsonPath;
            if (A2CLvedv != null)
            {
                ChildItems.Add(A2CLvedv);
            }
            A2CLvesv = meta.ChildItems[A2CLvesvKey].CreateItem(this) as MultiSimpsonPath;
            if (A2CLvesv != null)
            {
                ChildItems.Add(A2CLvesv);
            }
            A4CLvedv = meta.ChildItems[A4CLvedvKey].CreateItem(this) as MultiSimpsonPath;
            if (A4CLvedv != null)
            {
                ChildItems.Add(A4CLvedv);
            }
            A4CLvesv = meta.ChildItems[A4CLvesvKey].CreateItem(this) as MultiSimpsonPath;
            if (A4CLvesv != null)
            {
                ChildItems.Add(A4CLvesv);
            }
        }

        internal class LvSimpsonCal : LvStudyExBaseCal<LvStudySimpson>
        {
            internal LvSimpsonCal(LvStudySimpson item) : base(item)
            {
            }

            internal LvSimpsonCal()
            {
            }

            /// <summary>
            /// Biplane end-diastolic volume: averages the two views' center-line lengths (for
            /// example 80 and 84 give 82) and passes the A4C and A2C splitter lengths as the two
            /// diameter sets over 20 disks. Returns NaN unless both views have a
            /// SimpsonPathFeature.
            /// </summary>
            protected override float Lvedv()
            {
                float lvedv = float.NaN;
                SimpsonPathFeature a2CFeature = null;
                if (RefItem != null && RefItem.A2CLvedv != null && RefItem.A2CLvedv.WorkingMethod != null)
                {
                    a2CFeature = RefItem.A2CLvedv.WorkingMethod.Feature as SimpsonPathFeature;
                }

                SimpsonPathFeature a4CFeature = null;
                if (RefItem != null && RefItem.A4CLvedv != null && RefItem.A4CLvedv.WorkingMethod != null)
                {
                    a4CFeature = RefItem.A4CLvedv.WorkingMethod.Feature as SimpsonPathFeature;
                }

                if (a2CFeature != null && a4CFeature != null)
                {
                    var alList = a2CFeature.CenterLineLength;
                    var a4Length = a4CFeature.CenterLineLength;

                    // The arrays have 20 slots, matching SplitterCount, and are filled in
                    // enumeration order. Fewer splitter entries leave trailing zeros, and more
                    // than 20 would throw IndexOutOfRangeException.
                    var a4ControurLengths = new float[20];
                    int i = 0;
                    foreach (var item in a4CFeature.HorizontalSplitterLegths)
                    {
                        a4ControurLengths[i++] = item.Value;
                    }
                    var a2cControurLengths = new float[20];
                    i = 0;
                    foreach (var item in a2CFeature.HorizontalSplitterLegths)
                    {
                        a2cControurLengths[i++] = item.Value;
                    }

                    // The center-line average is not rounded before the volume formula; only the
                    // final volume is rounded.
                    var avgLength = (float) ((alList + a4Length)/2);
                    lvedv =
                        RoundValue(CardiacFormulas.LvSimsonVolume(avgLength, a4ControurLengths,
                            a2cControurLengths, 20));
                }

                return lvedv;
            }

            /// <summary>
            /// Same computation as Lvedv, but taken from the two end-systolic children.
            /// </summary>
            protected override float Lvesv()
            {
                float lvesv = float.NaN;
                SimpsonPathFeature a2CFeature = null;
                if (RefItem != null && RefItem.A2CLvesv != null && RefItem.A2CLvesv.WorkingMethod != null)
                {
                    a2CFeature = RefItem.A2CLvesv.WorkingMethod.Feature as SimpsonPathFeature;
                }

                SimpsonPathFeature a4CFeature = null;
                if (RefItem != null && RefItem.A4CLvesv != null && RefItem.A4CLvesv.WorkingMethod != null)
                {
                    a4CFeature = RefItem.A4CLvesv.WorkingMethod.Feature as SimpsonPathFeature;
                }

                if (a2CFeature != null && a4CFeature != null)
                {
                    var alList = a2CFeature.CenterLineLength;
                    var a4Length = a4CFeature.CenterLineLength;

                    var a4ControurLengths = new float[20];
                    int i = 0;
                    foreach (var item in a4CFeature.HorizontalSplitterLegths)
                    {
                        a4ControurLengths[i++] = item.Value;
                    }
                    var a2cControurLengths = new float[20];
                    i = 0;
                    foreach (var item in a2CFeature.HorizontalSplitterLegths)
                    {
                        a2cControurLengths[i++] = item.Value;
                    }

                    var avgLength = (float) ((alList + a4Length)/2);
                    lvesv =
                        RoundValue(CardiacFormulas.LvSimsonVolume(avgLength, a4ControurLengths,
                            a2cControurLengths, 20));
                }

                return lvesv;
            }
        }

        internal static LvStudySimpson Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.LvSimpson)
            {
                throw new ArgumentException();
            }
            var lvStudySimpson = new LvStudySimpson(meta, parent);
            lvStudySimpson.Calculator = new LvSimpsonCal(lvStudySimpson);
            return lvStudySimpson;
        }
    }

    /// <summary>
    /// Single-plane Simpson item with one path for diastole and one for systole.
    /// </summary>
    public class LvStudySingleSimpson : ProtocolItem
    {
        public static readonly string LvedvKey = "LVEDV";
        public static readonly string LvesvKey = "LVESV";
        public MultiSimpsonPath Lvedv { get; private set; }
        public MultiSimpsonPath Lvesv { get; private set; }

        public LvStudySingleSimpson(ItemMeta meta, IMeasureItem parent) : base(meta, false, parent)
        {
            Lvedv = meta.ChildItems[LvedvKey].CreateItem(this) as MultiSimpsonPath;
            if (Lvedv != null)
            {
                ChildItems.Add(Lvedv);
            }
            Lvesv = meta.ChildItems[LvesvKey].CreateItem(this) as MultiSimpsonPath;
            if (Lvesv != null)
            {
                ChildItems.Add(Lvesv);
            }
        }

        internal class LvSingleSimpsonCal : LvStudyExBaseCal<LvStudySingleSimpson>
        {
            internal LvSingleSimpsonCal(LvStudySingleSimpson item)
                : base(item)
            {
            }

            internal LvSingleSimpsonCal()
            {
            }

            /// <summary>
            /// Single-plane volume: the center-line length is rounded before use, and the same
            /// splitter array is passed as both diameter sets. The formula therefore treats the one
            /// view as both planes. Returns NaN when there is no SimpsonPathFeature.
            /// </summary>
            protected override float Lvedv()
            {
                float lvedv = float.NaN;

                SimpsonPathFeature simpsonFeature = null;
                if (RefItem != null && RefItem.Lvedv != null && RefItem.Lvedv.WorkingMethod != null)
                {
                    simpsonFeature = RefItem.Lvedv.WorkingMethod.Feature as SimpsonPathFeature;
                }

                if (simpsonFeature != null)
                {
                    float lengthAlarged = RoundValue(simpsonFeature.CenterLineLength);

                    int i = 0;
                    var controurLengths = new float[20];
                    foreach (var item in simpsonFeature.HorizontalSplitterLegths)
                    {
                        controurLengths[i++] = (float) item.Value;
                    }

                    lvedv =
                        RoundValue(CardiacFormulas.LvSimsonVolume(lengthAlarged, controurLengths,
                            controurLengths, 20));
                }
                return lvedv;
            }

            /// <summary>
            /// Systolic counterpart of Lvedv, reading the Lvesv child's feature.
            /// </summary>
            protected override float Lvesv()
            {
                float lvesv = float.NaN;

                SimpsonPathFeature simpsonFeature = null;
                if (RefItem != null && RefItem.Lvesv != null && RefItem.Lvesv.WorkingMethod != null)
                {
                    simpsonFeature = RefItem.Lvesv.WorkingMethod.Feature as SimpsonPathFeature;
                }

                if (simpsonFeature != null)
                {
                    var lengthAlarged = RoundValue(simpsonFeature.CenterLineLength);

                    int i = 0;
                    var controurLengths = new float[20];
                    i = 0;
                    foreach (var item in simpsonFeature.HorizontalSplitterLegths)
                    {
                        controurLengths[i++] = (float) item.Value;
                    }

                    lvesv =
                        RoundValue(CardiacFormulas.LvSimsonVolume(lengthAlarged, controurLengths,
                            controurLengths, 20));
                }

                return lvesv;
            }
        }

        internal static LvStudySingleSimpson Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.LvSingleSimpson)
            {
                throw new ArgumentException();
            }
            var lvStudySingleSimpson = new LvStudySingleSimpson(meta, parent);
            lvStudySingleSimpson.Calculator = new LvSingleSimpsonCal(lvStudySingleSimpson);
            return lvStudySingleSimpson;
        }
    }

    /// <summary>
    /// Wraps the selectable Simpson tracing methods and shows the active method's description as a
    /// postfix.
    /// </summary>
    public class MultiSimpsonPath : MultiMethodItem
    {
        public MultiSimpsonPath(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // The handler is called once by hand so that the initial working method's description
            // is applied. When WorkingMethod is null, the existing postfix is kept.
            WorkingMethodChanged += OnWorkingMethodChanged;
            OnWorkingMethodChanged(null, EventArgs.Empty);
        }

        private void OnWorkingMethodChanged(object sender, EventArgs e)
        {
            if (WorkingMethod != null)
            {
                DescriptionPostfix = WorkingMethod.Description;
            }
        }

        internal static MultiSimpsonPath Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.MultiSimpsonPath)
            {
                throw new ArgumentException();
            }
            return new MultiSimpsonPath(meta, parent);
        }
    }

    /// <summary>
    /// Interactive Simpson trace. Right-clicks add contour points; closing near the start point, by
    /// mouse wheel or at MaxPointsCount fixes a spline. A final right-click or snap places the end
    /// point.
    /// </summary>
    class SimpsonPath : GeoItem<SimpsonPathFeature>
    {
        #region Constant

        /// <summary>
        /// Equals the literal 20 used by the volume calculators. MaxPointsCount is the point count
        /// at which a right-click closes the spline wherever it lands.
        /// </summary>
        public const int SplitterCount = 20;
        public const double MaxPointsCount = 10000;

        #endregion

        #region Fields

        /// <summary>
        /// FirstPoint is the click that started the trace and is used for the close-by-returning
        /// checks; it is cleared once the spline is completed. IsSmartMove is armed after the
        /// pointer has moved far enough away to allow an automatic snap-close. LvSimpsonStep is the
        /// sub-step within Running.
        /// </summary>
        protected PointInfo FirstPoint;
        protected bool IsSmartMove;
        protected LvSimpsonStep LvSimpsonStep;

        #endregion

        #region Constructor

        public SimpsonPath(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
        }

        #endregion
        internal class SimpsonPathCal : Calculator<SimpsonPath>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[]

                    {
                        "LvEdv",
                        "Area", "L"
                    };
                }
            }

            public SimpsonPathCal(SimpsonPath item)
                : base(item)
            {
            }

            public SimpsonPathCal()
            {
            }

            /// <summary>
            /// Writes Area in mm² and the center-line length L in mm, each only when that output
            /// key exists. The values are read from GeoFeature and written through Feature.
            /// </summary>
            protected override void OnCalculate()
            {
                var lvedvFeature = RefItem.GeoFeature;

                if (lvedvFeature != null)
                {
                    var areaOutput = Outputs.TryGetItem("Area");
                    if (areaOutput != null)
                        RefItem.Feature.UpdateValue(areaOutput, RoundValue(lvedvFeature.Area), Unit.AreaMm2, true);

                    var centreOutput = Outputs.TryGetItem("L");
                    if (centreOutput != null)
                        RefItem.Feature.UpdateValue(centreOutput, RoundValue(lvedvFeature.CenterLineLength), Unit.LengthMm, true);
                }
            }
        }

        /// <summary>
        /// A supplied feature restores a finished measurement; null leaves the item waiting for the
        /// first click. Either way the caliper is shown.
        /// </summary>
        protected override bool OnInitialize(SimpsonPathFeature measuredFeature)
        {
            LvSimpsonStep = LvSimpsonStep.None;
            GeoFeature = measuredFeature;
            State = GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;
            CaliperExtension.ShowCaliper();
            return true;
        }

        /// <summary>
        /// Returns false for null input, for states other than Waiting, Running and Finished, and
        /// for ignored actions; otherwise it handles the action, recalculates and returns true.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (args != null)
            {
                if (State == ItemStates.Waiting || State == ItemStates.Running || State == ItemStates.Finished)
                {
                    // In Finished, a right-click restarts the trace. It reinitialises (keeping the
                    // feature only when repeated measuring is allowed) and sets Waiting, so the
                    // Waiting block below handles the same click and starts a new trace.
                    if (State == ItemStates.Finished)
                    {
                        switch (args.Action)
                        {
                            case PointAction.None:
                            case PointAction.MouseWheel:
                                return false;

                            case PointAction.MouseRightDown:
                                Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                                State = ItemStates.Waiting;
                                LvSimpsonStep = LvSimpsonStep.None;
                                break;
                        }
                    }
                    if (State == ItemStates.Waiting)
                    {
                        switch (args.Action)
                        {
                            case PointAction.None:
                            case PointAction.MouseWheel:
                                return false;

                            case PointAction.MouseRightDown:
                                // The trace starts with two points at the click: a fixed first
                                // point and the active point that follows the mouse. A reused
                                // feature is emptied first so that old points do not remain.
                                if (GeoFeature == null)
                                    GeoFeature = new SimpsonPathFeature(new[] {args.LogicPoint, args.LogicPoint}, this,
                                        args.XUnit, args.YUnit);
                                else
                                {
                                    // should first clear points(该干活了，才把前面的点清0)
                                    GeoFeature.ClearPoints();
                                    GeoFeature.CenterLineMovablePoint = PointExtension.Empty;
                                    GeoFeature.ActivePointIndex = 0;
                                    GeoFeature.AddPoint(args.LogicPoint);
                                    GeoFeature.AddPoint(args.LogicPoint);
                                }
                                FirstPoint = args;
                                // HostArea ties the trace to the clicked area, and events from any
                                // other area are ignored while Running.
                                GeoFeature.HostArea = args.VisualArea;
                                CaliperExtension.HideCaliper();
                                break;
                        }
                    }
                    else if (State == ItemStates.Running)
                    {
                        // Hit a different please return
                        if (GeoFeature.HostArea != args.VisualArea)
                            return false;
                        switch (args.Action)
                        {
                            case PointAction.MouseRightDown:
                                // Once the spline is completed, a right-click fixes the end point
                                // and finishes. Otherwise a click near the first point with more
                                // than 3 points, or any click at MaxPointsCount points, closes the
                                // spline; any other click adds a point. For example, clicking at
                                // the start with exactly 3 points adds a fourth.
                                if (LvSimpsonStep == LvSimpsonStep.SplineCompleted)
                                {
                                    GeoFeature.AdjustEndPoint(args.LogicPoint);
                                    LvSimpsonStep = LvSimpsonStep.Done;
                                    CaliperExtension.ShowCaliper();
                                    break;
                                }
                                if ((GeoFeature.Points.Count > 3 && Polyline.IsPointsAlmostEqual(FirstPoint.PhyPoint, args.PhyPoint)) || GeoFeature.Points.Count >= MaxPointsCount)
                                {
                                    LvSimpsonStep = LvSimpsonStep.SplineCompleted;
                                    GeoFeature.FixedSpline();
                                    break;
                                }
                                GeoFeature.AddPoint(args.LogicPoint);
                                break;

                            // A mouse move drags the end point after completion. Otherwise it may
                            // snap-close the trace, and if not, it moves the active point.
                            case PointAction.None:
                                if (LvSimpsonStep == LvSimpsonStep.SplineCompleted)
                                {
                                    GeoFeature.AdjustEndPoint(args.LogicPoint);
                                    break;
                                }
                                if (FinishedIfSmartMove(args))
                                    break;
                                GeoFeature.UpdateActivePoint(args.LogicPoint);
                                break;

                            // Wheel-down closes the spline only with more than 3 points; with
                            // fewer, the event still counts as handled and triggers a
                            // recalculation.
                            case PointAction.MouseWheelDown:
                                if (GeoFeature.Points.Count > 3)
                                {
                                    LvSimpsonStep = LvSimpsonStep.SplineCompleted;
                                    GeoFeature.FixedSpline();
                                }
                                break;
                        }
                    }
                    // Recalculation runs after every handled event, so Area and L follow the trace
                    // live.
                    if (GeoFeature != null)
                        Calculator.Calculate();
                    // A right-click turns Waiting or Finished into Running before UpdateStatus
                    // applies the step; a Done step then sets Finished again. Moves and wheel-down
                    // also call UpdateStatus so that snap-closing and wheel-closing take effect.
                    if (args.Action == PointAction.MouseRightDown)
                    {
                        if (State == ItemStates.Waiting || State == ItemStates.Finished)
                            State = ItemStates.Running;
                        if (State == ItemStates.Running)
                            UpdateStatus();
                    }
                    if (args.Action == PointAction.None || args.Action == PointAction.MouseWheelDown)
                        UpdateStatus();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Auto-snap. A threshold of zero or less disables it. With a threshold of 5, the pointer
        /// must first move more than 10 from the first point to arm the snap, and a later return
        /// within 5 closes the trace. While there are fewer than 3 points the snap is disarmed.
        /// </summary>
        protected virtual bool FinishedIfSmartMove(PointInfo args)
        {
            var threashold =
                ServiceManager.Instance.GetService<IMeasureService>().Settings.AutoSnapThreshold;
            if (threashold > 0 && FirstPoint != null)
            {
                var dist = (FirstPoint.PhyPoint - args.PhyPoint).Length;
                if (GeoFeature.Points.Count < 3)
                {
                    IsSmartMove = false;
                }
                if (dist > threashold * 2 && !IsSmartMove)
                {
                    IsSmartMove = true;
                }
                if (dist < threashold && IsSmartMove)
                {
                    IsSmartMove = false;
                    LvSimpsonStep = LvSimpsonStep.SplineCompleted;
                    // With more than 3 points, the trailing active point is dropped and the spline
                    // fixed, leaving the end point to be placed. Otherwise the active point is
                    // moved onto the first point, the last point is removed and the trace goes
                    // straight to Done.
                    if (GeoFeature.Points.Count > 3)
                    {
                        GeoFeature.RemovePoint(GeoFeature.Points[GeoFeature.Points.Count - 1]);
                        GeoFeature.FixedSpline();
                    }
                    else
                    {
                        GeoFeature.UpdateActivePoint(GeoFeature.Points[0]);
                        GeoFeature.Points[0].SynchToMainMonitorScreen(GeoFeature.HostArea);
                        GeoFeature.RemovePoint(GeoFeature.Points[GeoFeature.Points.Count - 1]);
                        LvSimpsonStep = LvSimpsonStep.Done;
                        CaliperExtension.ShowCaliper();
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// SplineCompleted clears FirstPoint, which stops further snap checks, and moves
        /// ActivePointIndex past the last point. Done sets Finished and deselects the active point
        /// with -1. None changes nothing.
        /// </summary>
        protected virtual void UpdateStatus()
        {
            switch (LvSimpsonStep)
            {
                case LvSimpsonStep.SplineCompleted:
                    FirstPoint = null;
                    if (GeoFeature != null)
                    {
                        GeoFeature.ActivePointIndex = GeoFeature.Points.Count;
                    }
                    break;
                case LvSimpsonStep.Done:
                    State = ItemStates.Finished;
                    if (GeoFeature != null)
                    {
                        GeoFeature.ActivePointIndex = -1;
                    }
                    break;
            }
        }

        /// <summary>
        /// One undo step. In Finished, or when the spline is completed, the whole trace is cleared.
        /// So is a trace whose two starting points lie within 0.001 of each other.
        /// </summary>
        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                if (State == ItemStates.Finished)
                {
                    ClearGeometry();
                    return;
                }
                if (State == ItemStates.Running)
                {
                    Vector v;
                    if (GeoFeature.Points.Count == 2)
                    {
                        v = GeoFeature.Points[0] - GeoFeature.Points[1];
                        if (v.Length <= 0.001)
                        {
                            ClearGeometry();
                            return;
                        }
                    }
                    if (LvSimpsonStep == LvSimpsonStep.SplineCompleted)
                    {
                        ClearGeometry();
                        return;
                    }
                    // Otherwise the active point steps back. If it lies away from the previous
                    // point, it is moved onto that point; if it already coincides, it is removed.
                    // A move followed by a removal thus takes two undos.
                    int newPointCount = GeoFeature.ActivePointIndex;
                    if (newPointCount >= 1)
                    {
                        int newPointIndex = newPointCount - 1;
                        Point prePoint = GeoFeature.Points[newPointIndex];
                        v = GeoFeature.ActivePoint - prePoint;
                        if (v.Length >= 0.001)
                        {
                            GeoFeature.ActivePoint = prePoint;
                        }
                        else
                        {
                            GeoFeature.RemovePoint(GeoFeature.ActivePoint);
                        }
                        GeoFeature.ActivePoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                    }
                }
            }
        }

        /// <summary>
        /// After detaching, the state returns to Waiting when the root still has this item
        /// selected, and to Idle otherwise.
        /// </summary>
        protected void ClearGeometry()
        {
            GeoFeature.DetachGeometry();
            GeoFeature = null;
            State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
            CaliperExtension.ShowCaliper();
            LvSimpsonStep = LvSimpsonStep.None;
        }

        /// <summary>
        /// Deactivating mid-trace ends the measurement as Finished and sets Feature to null; only
        /// with more than 3 points is the spline fixed first. A completed or empty trace goes to
        /// the base handling.
        /// </summary>
        protected internal override void OnDeActivate()
        {
            if (LvSimpsonStep != LvSimpsonStep.Done && GeoFeature != null && GeoFeature.HostArea != null)
            {
                if (GeoFeature.Points.Count > 3)
                {
                    LvSimpsonStep = LvSimpsonStep.Done;
                    GeoFeature.FixedSpline();
                }
                State = ItemStates.Finished;
                if (GeoFeature != null)
                    GeoFeature.ActivePointIndex = -1;
                CaliperExtension.ShowCaliper();
                Feature = null;
            }
            else
            {
                base.OnDeActivate();
            }
        }

        internal static SimpsonPath Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.SimpsonPath)
            {
                throw new ArgumentException();
            }
            var simpsonPath = new SimpsonPath(meta, parent);
            simpsonPath.Calculator = new SimpsonPathCal(simpsonPath);
            return simpsonPath;
        }

        /// <summary>
        /// Rebuilds a feature with no points and Unit.Normal axes, then copies the stored values by
        /// key, so that results can be restored without geometry.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(
            IReadableDictionary<ValueBase> values)
        {
            var points = new List<Point>();

            var mf = new SimpsonPathFeature(points, this, Unit.Normal, Unit.Normal);
            foreach (var item in values)
            {
                mf.Values[item.Key] = item.Value;
            }
            return mf;
        }
    }
}
