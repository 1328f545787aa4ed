/*
 * Runs interactive polyline measurements. A left click adds a vertex, mouse moves drag the newest
 * vertex, and the shape finishes on a click near the start, on reaching a vertex limit, on a
 * double click, or when the cursor auto-snaps back to the start. Settings come from ItemMeta
 * arguments. Each of the four static factories seeds those arguments before construction and
 * attaches either AreaPerimeterCal or CurveLengthCal. After every accepted input, OnExecute reruns
 * the calculator, which reads the PolyLineFeature vertices and writes area, perimeter or distance
 * into its values. OnUnExecuteOneStep steps the same state machine back one vertex at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class Polyline : GeoItem<PolyLineFeature>
    {
        protected static readonly string IsClosedKey       = "IsClosed";
        protected readonly        string MaxPointsCountKey = "MaxPointsCount";
        internal static readonly  string SplineTensionKey  = "SplineTension";
        protected static readonly string IsAutoSnapKey     = "IsAutoSnap";

        public bool IsClosed { get; protected set; }
        public double MaxPointsCount { get; protected set; }
        public double SplineTension { get; protected set; }
        public bool IsAutoSnap { get; protected set; }

        /// <summary>
        /// Arms auto-snap. It turns true once the cursor has moved far enough from the first point,
        /// and only an armed move that comes back near the start closes the shape.
        /// </summary>
        protected bool IsSmartMove;

        /// <summary>
        /// The click that started the current shape. It is cleared when the shape finishes, which
        /// also stops auto-snap checks.
        /// </summary>
        protected PointInfo FirstPoint;
        private PointInfo _lastPoint;

        /// <summary>
        /// The configured closed flag. Auto-snap can set IsClosed to true, so this value restores
        /// the flag when a new shape starts.
        /// </summary>
        protected bool InitialClosed;

        public Polyline(ItemMeta meta, IMeasureItem parent = null) : base(meta, parent)
        {
            var isClosed = meta.Args.TryGetItem(IsClosedKey);
            // Only a case-insensitive "true" enables closing. A missing or any other value means
            // open.
            IsClosed      = isClosed != null && string.Equals(isClosed.Value, "true", StringComparison.OrdinalIgnoreCase);
            InitialClosed = IsClosed;

            var tension = meta.Args.TryGetItem(SplineTensionKey);
            var f       = 0.0;
            if (tension != null)
            {
                // On a parse failure TryParse writes 0 into f, so a bad tension behaves like no
                // tension and the shape is drawn with straight edges.
                double.TryParse(tension.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
            }

            SplineTension = f;

            var maxPointsCount = meta.Args.TryGetItem(MaxPointsCountKey);
            // With no argument there is effectively no vertex limit. An unparsable value leaves
            // count at 0, because TryParse writes 0 on failure.
            var count          = int.MaxValue;
            if (maxPointsCount != null)
            {
                int.TryParse(maxPointsCount.Value, out count);
            }

            MaxPointsCount = count;

            var autoSnap = meta.Args.TryGetItem(IsAutoSnapKey);
            IsAutoSnap = autoSnap != null && string.Equals(autoSnap.Value, "true", StringComparison.OrdinalIgnoreCase);
        }

        protected override bool OnInitialize(PolyLineFeature measuredFeature)
        {
            GeoFeature = measuredFeature;

            // A supplied feature means the item is being restored as already measured. With no
            // feature the item waits for a first click.
            State = GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;

            return true;
        }

        protected override bool OnExecute(PointInfo args)
        {
            var result = false;

            // Events are handled only in these three states. Any other state, or null args,
            // returns false with nothing changed.
            if (args != null &&
                (State == ItemStates.Waiting || State == ItemStates.Running || State == ItemStates.Finished))
            {
                var isFinished = false;

                if (State == ItemStates.Finished)
                {
                    // A finished shape ignores moves and right-button releases. A left click
                    // starts over and then falls through to the Waiting branch below within the
                    // same call.
                    if (args.Action == PointAction.MouseMove ||
                        args.Action == PointAction.MouseRightBtnUp)
                    {
                        return false;
                    }

                    if (args.Action == PointAction.MouseLeftBtnDown)
                    {
                        GeoFeature.IsClosed = InitialClosed;
                        // With AllowRepeatedlyMeasure the existing feature is kept and reused by
                        // the Waiting branch. Otherwise the item is cleared and the next branch
                        // creates a new feature.
                        Initialize(AllowRepeatedlyMeasure? GeoFeature : null);
                        State = ItemStates.Waiting;
                    }
                }

                if (State == ItemStates.Waiting)
                {
                    if (args.Action == PointAction.MouseMove ||
                        args.Action == PointAction.MouseRightBtnUp)
                    {
                        return false;
                    }
                    if (args.Action == PointAction.MouseLeftBtnDown)
                    {
                        // A new feature is needed when none exists or when the click's units
                        // differ from the stored ones. Otherwise the old feature is emptied and
                        // reused.
                        if (GeoFeature == null ||
                            GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit)
                        {
                            IsClosed = InitialClosed;

                            // The click point is added twice: the first copy is the fixed start,
                            // and the second is the active vertex that mouse moves drag until the
                            // next click.
                            GeoFeature = new PolyLineFeature(
                                                             new List<Point>() { args.LogicPoint, args.LogicPoint }, this, args.XUnit, args.YUnit);
                        }
                        else
                        {
                            GeoFeature.ClearPoints();

                            // AddPoint sets ActivePointIndex itself, so after the two adds the
                            // active index is 1 whatever this line set.
                            GeoFeature.ActivePointIndex = 0;
                            GeoFeature.AddPoint(args.LogicPoint);
                            GeoFeature.AddPoint(args.LogicPoint);
                        }

                        FirstPoint                 = args;
                        _lastPoint                 = args;
                        GeoFeature.HostArea = args.VisualArea;
                    }
                }
                else if (State == ItemStates.Running)
                {
                    // Input from a different visual area than the one the shape started in is
                    // ignored.
                    if (!ReferenceEquals(GeoFeature.HostArea, args.VisualArea))
                    {
                        return false;
                    }

                    switch (args.Action)
                    {
                        case PointAction.MouseLeftBtnDown: {
                                // Points.Count includes the dragged vertex, so more than 3 means
                                // at least three placed vertices plus the cursor. A click near the
                                // start then closes the shape without adding the clicked point.
                                if (IsClosed && GeoFeature.Points.Count > 3 &&
                                    IsPointsAlmostEqual(FirstPoint.PhyPoint, args.PhyPoint))
                                {
                                    isFinished = true;
                                }
                                // Remarks: Finish the Polyline immediately if MouseLeftBtnDown and reaches the max count of points. (No need to input extra more).
                                else if (GeoFeature.Points.Count >= MaxPointsCount)
                                {
                                    // The click is not added, so the dragged vertex at its current
                                    // position stays as the final vertex.
                                    isFinished = true;
                                }
                                else
                                {
                                    // The click lands where the dragged vertex already is. The
                                    // appended copy becomes the new active vertex, which fixes the
                                    // previous one in place. For example, [P0, P1] becomes [P0,
                                    // P1, P1].
                                    GeoFeature.AddPoint(args.LogicPoint);
                                    _lastPoint = args;
                                }
                            }
                            break;
                        case PointAction.MouseMove: {
                                var threshold = ServiceManager.Instance.GetService<IMeasureService>().
                                                                         Settings.AutoSnapThreshold;

                                // Auto-snap needs the option enabled, a positive threshold and a
                                // shape in progress. For example, with threshold 10 the cursor
                                // must first move more than 20 from the start to arm, then come
                                // back within 10 to close.
                                if (IsAutoSnap && threshold > 0 && FirstPoint != null)
                                {
                                    var distance = (FirstPoint.PhyPoint - args.PhyPoint).Length;
                                    // With fewer than three points there are no real edges yet, so
                                    // auto-snap stays disarmed.
                                    if (GeoFeature.Points.Count < 3)
                                    {
                                        IsSmartMove = false;
                                    }
                                    if (distance > threshold * 2 && !IsSmartMove)
                                    {
                                        IsSmartMove = true;
                                    }
                                    if (distance < threshold && IsSmartMove)
                                    {
                                        IsClosed              = true;
                                        GeoFeature.IsClosed   = true;
                                        IsSmartMove           = false;
                                        isFinished            = true;
                                        // The dragged vertex is placed exactly on the first point,
                                        // and break leaves the switch so the cursor position below
                                        // does not overwrite it.
                                        GeoFeature.ActivePoint = GeoFeature.Points[0];
                                        GeoFeature.ActivePoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                                        break;
                                    }
                                }
                                GeoFeature.ActivePoint = args.LogicPoint;
                            }
                            break;
                        case PointAction.MouseDoubleClick: {
                                // A double click finishes only when at least three vertices plus
                                // the dragged one exist. Otherwise it is ignored and drawing
                                // continues.
                                if (GeoFeature.Points.Count > 3)
                                {
                                    isFinished = true;
                                }
                            }
                            break;
                    }
                }

                if (GeoFeature != null)
                {
                    // Recalculating after every accepted event keeps area and length up to date
                    // while the shape is dragged.
                    Calculator.Calculate();
                }

                if (args.Action == PointAction.MouseLeftBtnDown)
                {
                    // The first click of a shape moves Waiting to Running. A finishing click moves
                    // Running to Finished.
                    if (State == ItemStates.Waiting || State == ItemStates.Finished)
                    {
                        State = ItemStates.Running;
                    }
                    else if (State == ItemStates.Running && isFinished)
                    {
                        State      = ItemStates.Finished;
                        FirstPoint = null;
                        if (GeoFeature != null)
                        {
                            // Index -1 leaves no active vertex, so later moves cannot drag a
                            // vertex of the finished shape.
                            GeoFeature.ActivePointIndex = -1;
                        }
                    }
                }
                else if (args.Action == PointAction.MouseMove || args.Action == PointAction.MouseDoubleClick)
                {
                    // Auto-snap on a move and a double click can also finish the shape, so these
                    // actions are checked as well.
                    if (State == ItemStates.Running && isFinished)
                    {
                        State      = ItemStates.Finished;
                        FirstPoint = null;
                        if (GeoFeature != null)
                        {
                            GeoFeature.ActivePointIndex = -1;
                        }
                    }
                }

                result = true;
            }

            return result;
        }

        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                // Undoing a finished shape drops the whole feature. The item waits for a new shape
                // if it is still selected and goes idle otherwise.
                if (State == ItemStates.Finished)
                {
                    GeoFeature.DetachGeometry();

                    GeoFeature = null;

                    State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                }
                else if (State == ItemStates.Running)
                {
                    // Two nearly coincident points mean only the starting click exists, so the
                    // whole shape is dropped.
                    if (GeoFeature.Points.Count == 2)
                    {
                        var tmp = GeoFeature.Points[0] - GeoFeature.Points[1];
                        if (tmp.Length <= 0.001)
                        {
                            GeoFeature.DetachGeometry();

                            GeoFeature = null;

                            State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                            return;
                        }
                    }

                    // Each undo first moves the dragged vertex back onto the previous vertex. The
                    // next undo then removes it because the two now coincide. For example, [A, B,
                    // M] becomes [A, B, B], then [A, B].
                    var activePointIndex = GeoFeature.ActivePointIndex;
                    if (activePointIndex >= 1)
                    {
                        var previousPointIndex = activePointIndex - 1;
                        var previousPoint      = GeoFeature.Points[previousPointIndex];
                        var tmp = GeoFeature.ActivePoint - previousPoint;
                        if (tmp.Length < 0.001)
                        {
                            GeoFeature.RemovePoint(GeoFeature.ActivePoint);
                        }
                        else
                        {
                            GeoFeature.ActivePoint = previousPoint;
                        }

                        GeoFeature.ActivePoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                    }
                }
            }
        }

        /// <summary>
        /// Strict comparison: points exactly one threshold apart do not count as equal.
        /// </summary>
        internal static bool IsPointsAlmostEqual(Point pt1, Point pt2)
        {
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();
            return (pt1 - pt2).Length < measureService.Settings.AutoSnapThreshold;
        }

        internal class AreaPerimeterCal : AreaPerimeterCalBase<Polyline>
        {
            public AreaPerimeterCal(Polyline polyline) : base(polyline)
            {
            }

            internal AreaPerimeterCal()
            {
            }

            /// <summary>
            /// Clears earlier values, then computes either a sampled spline or straight-edge area
            /// and perimeter, and writes only the outputs named "Area" and "Perimeter".
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature != null)
                {
                    RefItem.GeoFeature.Values.Clear();

                    float area;
                    float perimeter;

                    // Any nonzero tension, positive or negative, selects the spline path.
                    if (Math.Abs(RefItem.GeoFeature.SplineTension - 0.0) > 0)
                    {
                        CreateSpline(RefItem.GeoFeature.Points, RefItem.GeoFeature.SplineTension, null, RefItem.GeoFeature.IsClosed,
                                     0.25, out perimeter, out area);
                    }
                    else
                    {
                        area      = Area(RefItem.GeoFeature.Points);
                        perimeter = Perimeter(RefItem.GeoFeature.Points);
                        // Perimeter covers only the open path, so a closed shape with more than
                        // two points adds the edge back to the start. For the square
                        // (0,0),(10,0),(10,10),(0,10) that gives 30 + 10 = 40.
                        if (RefItem.GeoFeature.IsClosed && RefItem.GeoFeature.Points.Count > 2)
                        {
                            var pts = RefItem.GeoFeature.Points;
                            perimeter += (float)(pts[pts.Count - 1] - pts[0]).Length;
                        }
                    }

                    foreach (var item in Outputs)
                    {
                        if (string.Equals(item.Name, "Area"))
                        {
                            // Area uses square centimetres when X is in centimetres and square
                            // millimetres for any other unit. Both outputs round to the digit
                            // count of PrimaryOutput.
                            RefItem.GeoFeature.UpdateValue(
                                                           item, RoundValue(area, GetResultDigits(PrimaryOutput)),
                                                           RefItem.GeoFeature.XUnit == Unit.Centimeter
                                                               ? Unit.SquareCentimeter
                                                               : Unit.SquareMilliMeter, true);
                        }
                        else if (string.Equals(item.Name, "Perimeter"))
                        {
                            RefItem.GeoFeature.UpdateValue(
                                                           item, RoundValue(perimeter, GetResultDigits(PrimaryOutput)),
                                                           RefItem.GeoFeature.XUnit, true);
                        }
                    }
                }
            }

            /// <summary>
            /// Shoelace area built as a fan of triangles from the first point. The polygon is
            /// treated as closed and the sign is dropped, so orientation does not matter. For the
            /// square (0,0),(10,0),(10,10),(0,10), each triangle adds 100, giving 200 / 2 = 100.
            /// Fewer than three points give 0.
            /// </summary>
            internal static float Area(IReadableList<Point> points)
            {
                if (points == null || points.Count <= 0)
                {
                    return 0;
                }
                var area = 0.0;
                var x0   = points[0].X;
                var y0   = points[0].Y;
                for (var i = 1; i < points.Count - 1; i++)
                {
                    var x1 = points[i].X;
                    var y1 = points[i].Y;
                    var x2 = points[i + 1].X;
                    var y2 = points[i + 1].Y;
                    area += x0 * y1 - y0 * x1 + y0 * x2 - x0 * y2 + x1 * y2 - x2 * y1;
                }
                return (float)Math.Abs(-area / 2.0);
            }

            /// <summary>
            /// Sums the open path only. No closing segment back to the start is added here; the
            /// caller adds it for closed shapes.
            /// </summary>
            internal static float Perimeter(IReadableList<Point> points)
            {
                if (points.Count < 2)
                {
                    return 0;
                }
                var distance = 0.0;
                for (var i = 1; i < points.Count; i++)
                {
                    distance += (points[i] - points[i - 1]).Length;
                }
                return (float)distance;
            }

            internal static bool CreateSpline(IReadableList<Point> sourcePoints, double tension, DoubleCollection tensions,
                                              bool isClosed, double tolerance, out float length, out float area)
            {
                length = 0;
                area   = 0;
                // Returns false with length and area left at 0 when fewer than two usable points
                // remain.
                if (sourcePoints == null || sourcePoints.Count < 1)
                {
                    return false;
                }
                var splinePoints = new NotificationList<Point>();
                if (sourcePoints.Count < 2)
                {
                    return false;
                }
                var points = new PointCollection();
                foreach (var point in sourcePoints)
                {
                    points.Add(point);
                }
                // A last point within 0.005 of the one before is usually the dragged vertex
                // resting on the last click, so it is dropped to avoid a zero-length segment.
                if ((points[points.Count - 1] - points[points.Count - 2]).Length < 0.005)
                {
                    points.RemoveAt(points.Count - 1);
                }
                if (points.Count < 2)
                {
                    return false;
                }
                if (points.Count == 2)
                {
                    if (!isClosed)
                    {
                        // The end points are repeated as their own neighbours, so each end tangent
                        // is tension times the whole chord.
                        length += Segment(splinePoints, points[0], points[0], points[1], points[1], tension, tension, tolerance);
                    }
                    else
                    {
                        // A closed two-point curve is drawn as two segments, there and back, each
                        // using the other end as both neighbours.
                        length += Segment(splinePoints, points[1], points[0], points[1], points[0], tension, tension, tolerance);
                        length += Segment(splinePoints, points[0], points[1], points[0], points[1], tension, tension, tolerance);
                    }
                }
                else
                {
                    var hasTensions = tensions != null && tensions.Count > 0;
                    // Each segment runs from points[i] to the next point. Its tangents come from
                    // the neighbours on either side, as in a cardinal spline. Open ends repeat the
                    // end point as the missing neighbour, and closed curves wrap around to the
                    // other end.
                    for (var i = 0; i < points.Count; i++)
                    {
                        // Per-point tensions, when given, are reused cyclically through the
                        // modulo.
                        var t  = hasTensions ? tensions[i % tensions.Count] : tension;
                        var t2 = hasTensions ? tensions[(i + 1) % tensions.Count] : tension;
                        if (i == 0)
                        {
                            length += Segment(
                                              splinePoints, isClosed ? points[points.Count - 1] : points[0], points[0],
                                              points[1],    points[2],                               t,      t2,
                                              tolerance);
                        }
                        else if (i == points.Count - 2)
                        {
                            length += Segment(splinePoints, points[i - 1], points[i], points[i + 1], isClosed? points[0] : points[i + 1],
                                     t, t2, tolerance);
                        }
                        else if (i == points.Count - 1)
                        {
                            // Only a closed curve gets the segment from the last point back to the
                            // first.
                            if (isClosed)
                            {
                                length += Segment(splinePoints, points[i - 1], points[i], points[0], points[1], t, t2, tolerance);
                            }
                        }
                        else
                        {
                            length += Segment(splinePoints, points[i - 1], points[i], points[i + 1], points[i + 2], t, t2, tolerance);
                        }
                    }
                }
                // Area uses the sampled points, so it is the area under the smooth curve rather
                // than under the straight edges.
                area = Area(splinePoints);
                return true;
            }

            /// <summary>
            /// Samples one cubic Hermite segment from pt1 to pt2, with tangents t1·(pt2−pt0) and
            /// t2·(pt3−pt1). It appends the samples to points and returns the summed chord length.
            /// </summary>
            internal static float Segment(IList<Point> points, Point pt0, Point pt1, Point pt2, Point pt3, double t1, double t2,
                                          double tolerance)
            {
                var length = 0.0;
                var tangent1X = t1 * (pt2.X - pt0.X);
                var tangent1Y = t1 * (pt2.Y - pt0.Y);
                var tangent2X = t2 * (pt3.X - pt1.X);
                var tangent2Y = t2 * (pt3.Y - pt1.Y);
                // Coefficients of p(t) = a·t³ + b·t² + c·t + d, chosen so that p(0) = pt1, p(1) =
                // pt2, and the end slopes equal the two tangents.
                var ax = tangent1X + tangent2X + 2.0 * pt1.X - 2.0 * pt2.X;
                var ay = tangent1Y + tangent2Y + 2.0 * pt1.Y - 2.0 * pt2.Y;
                var bx = -2.0 * tangent1X - tangent2X - 3.0 * pt1.X + 3.0 * pt2.X;
                var by = -2.0 * tangent1Y - tangent2Y - 3.0 * pt1.Y + 3.0 * pt2.Y;
                var cx = tangent1X;
                var cy = tangent1Y;
                var dx = pt1.X;
                var dy = pt1.Y;
                // The sample count is the Manhattan distance divided by tolerance. For example,
                // (0,0) to (3,1) with 0.25 gives 16 steps: samples at t = 1/15 through 1. A count
                // of 1 or less adds no samples and returns 0 length.
                var steps = (int)((Math.Abs(pt1.X - pt2.X) + Math.Abs(pt1.Y - pt2.Y)) / tolerance);
                for (var i = 1; i < steps; i++)
                {
                    var t = i / (steps - 1.0);
                    var point = new Point(
                                          ax * t * t * t + bx * t * t + cx * t + dx,
                                          ay * t * t * t + by * t * t + cy * t + dy);
                    if (i == 1)
                    {
                        // The first sample is measured from pt1, because the list's last entry may
                        // belong to the previous segment.
                        length += (point - pt1).Length;
                    }
                    else
                    {
                        length += (point - points[points.Count - 1]).Length;
                    }
                    points.Add(point);
                }
                return (float)length;
            }
        }

        internal class CurveLengthCal : Calculator<Polyline>
        {
            /// <summary>
            /// Writes only the single Distance output, through PrimaryOutput.
            /// </summary>
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { "Distance" }; }
            }

            public CurveLengthCal(Polyline polyline) : base(polyline)
            {
            }

            internal CurveLengthCal()
            {
            }

            /// <summary>
            /// Unlike AreaPerimeterCal, this does not clear Values first. The straight-edge branch
            /// never adds a closing edge, while the spline branch includes one when the feature is
            /// closed.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature != null)
                {
                    float area;
                    float perimeter;

                    if (Math.Abs(RefItem.GeoFeature.SplineTension - 0.0) > 0)
                    {
                        AreaPerimeterCal.CreateSpline(RefItem.GeoFeature.Points, RefItem.GeoFeature.SplineTension, null,
                                                      RefItem.GeoFeature.IsClosed, 0.25, out perimeter, out area);
                    }
                    else
                    {
                        perimeter      = AreaPerimeterCal.Perimeter(RefItem.GeoFeature.Points);
                    }
                    
                    RefItem.GeoFeature.UpdateValue(
                                                   PrimaryOutput, RoundValue(perimeter, GetResultDigits(PrimaryOutput)), RefItem.GeoFeature.XUnit, true);
                }
            }
        }
        /// <summary>
        /// The factories add Root-priority arguments before calling the constructor, which reads
        /// them. The area variants start closed and the curve-length variants open. The spline
        /// variants set tension 0.5, and every variant enables auto-snap.
        /// </summary>
        internal static Polyline CreateAreaPerimeter(ItemMeta meta, IMeasureItem parent)
        {
            meta.Args.Add(new MeasureParam(IsClosedKey, "true", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(IsAutoSnapKey, "true", DefinitionPriorityEnum.Root));
            var target = new Polyline(meta, parent);
            target.Calculator = new AreaPerimeterCal(target);
            return target;
        }
        internal static Polyline CreateAreaPerimeterSpline(ItemMeta meta, IMeasureItem parent)
        {
            meta.Args.Add(new MeasureParam(IsClosedKey, "true", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(SplineTensionKey, "0.5", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(IsAutoSnapKey, "true", DefinitionPriorityEnum.Root));
            var target = new Polyline(meta, parent);
            target.Calculator = new AreaPerimeterCal(target);
            return target;
        }

        internal static Polyline CreateCurveLength(ItemMeta meta, IMeasureItem parent)
        {
            meta.Args.Add(new MeasureParam(IsClosedKey, "false", DefinitionPriorityEnum.Root));

            meta.Args.Add(new MeasureParam(IsAutoSnapKey, "true", DefinitionPriorityEnum.Root));
            var target = new Polyline(meta, parent);
            target.Calculator = new CurveLengthCal(target);
            return target;
        }

        internal static Polyline CreateCurveLengthSpline(ItemMeta meta, IMeasureItem parent)
        {
            meta.Args.Add(new MeasureParam(IsClosedKey, "false", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(SplineTensionKey, "0.5", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(IsAutoSnapKey, "true", DefinitionPriorityEnum.Root));
            var target = new Polyline(meta, parent);
            target.Calculator = new CurveLengthCal(target);
            return target;
        }

        /// <summary>
        /// Builds a feature with no vertices and unknown units, carrying only the stored result
        /// values, so results can be shown without any geometry.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            var polyLineFeature = new PolyLineFeature(Enumerable.Empty<Point>(), this, Unit.Unknown, Unit.Unknown);
            foreach (var kvp in values)
            {
                polyLineFeature.Values[kvp.Key] = kvp.Value;
            }
            return polyLineFeature;
        }
    }
}
