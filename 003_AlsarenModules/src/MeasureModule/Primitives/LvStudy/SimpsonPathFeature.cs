/*
 * Builds a closed contour through the trace's sample points and splits it along a center line into
 * 20 perpendicular chords, whose lengths are stored under keys 1 to 20. Adding, removing or
 * dragging points rebuilds the contour through UpdateSpline, which skips its work while a lock
 * from LockOnPointsChanged is held. The contour is a smoothed spline for the SimpsonPath and
 * SimpsonAutoTrace base types and a straight polyline for any other. FixedSpline anchors the
 * center line and picks its movable end, and every change to that end redraws the contour, chords
 * and center line into PathGeometry. ChooseControlPoint must run before UpdateControlPoints,
 * because it records the grabbed vertex, its neighbor range and the drag's start point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    /// <summary>
    /// Keeps two drawing states in the shared PathGeometry: the contour alone, or, once a center
    /// line exists, the contour plus chords plus center line.
    /// </summary>
    public class SimpsonPathFeature : TraceLineFeature
    {
        /// <summary>
        /// Returned by the TypeName override.
        /// </summary>
        private static readonly String _typeName = "Measure.SimpsonPathFeature";

        /// <summary>
        /// Every point starts as PointExtension.Empty, which the IsEmpty checks in Serialize,
        /// UpdateSplitters and CreateSplitters read as "not set yet". The breaker wraps
        /// UpdateSpline so that rebuilds can be paused.
        /// </summary>
        public SimpsonPathFeature(IEnumerable<Point> vertices, IMeasureItem refItem, Alsaren.Infrastructure.Enums.Unit xUnit, Alsaren.Infrastructure.Enums.Unit yUnit)
            : base(vertices, refItem, xUnit, yUnit)
        {
            PathGeometry = new PathGeometry();
            // Chords are drawn only after both ends of the center line are set, so an empty end
            // keeps UpdateSplitters and CreateSplitters from doing anything.
            _centerLineFixedPoint = PointExtension.Empty;
            _centerLineMovablePoint = PointExtension.Empty;
            _leftPoint = PointExtension.Empty;
            _rightPoint = PointExtension.Empty;
            _apexPoint = PointExtension.Empty;
            _splinePoints = new PointCollection();
            _movablePtsInfo = new MovablePointsInfo();
            MoveBasedPoint = PointExtension.Empty;
            // The capacity matches the 20 chords that CreateSplitters tries to measure.
            HorizontalSplitterLegths = new Dictionary<Int32, Single>(20);
            _breaker = new ProcessingBreaker(UpdateSpline);
        }
        /// <summary>
        /// Used by ToObject before Initailize. The left, right and apex points and _movablePtsInfo
        /// are not assigned here, so they keep their field defaults, and UpdateControlPoints
        /// returns early while MovablePointsInfo is null.
        /// </summary>
        protected SimpsonPathFeature()
        {
            PathGeometry = new PathGeometry();
            _centerLineFixedPoint = PointExtension.Empty;
            _centerLineMovablePoint = PointExtension.Empty;
            _splinePoints = new PointCollection();
            HorizontalSplitterLegths = new Dictionary<Int32, Single>(20);
            _breaker = new ProcessingBreaker(UpdateSpline);
        }
        protected override String TypeName => _typeName;

        /// <summary>
        /// Base end of the center line, at the midpoint of the first and last trace points. It is
        /// set by FixedSpline and Initailize.
        /// </summary>
        Point _centerLineFixedPoint;
        Point _centerLineMovablePoint;
        /// <summary>
        /// Flattened points of the current contour. Area is computed from them, and AdjustEndPoint
        /// snaps to them.
        /// </summary>
        PointCollection _splinePoints;
        /// <summary>
        /// Latest contour geometry. It is null until at least one point exists.
        /// </summary>
        PathGeometry _spline;
        private readonly ProcessingBreaker _breaker;
        /// <summary>
        /// Raised through OnVertexPointChanged whenever the center line's movable end or the left,
        /// right or apex point changes.
        /// </summary>
        public EventHandler CenterLineMovablePointChanged;
        public EventHandler SplineMovablePointsInfoChanged;
        /// <summary>
        /// Setting an equal value does nothing. Otherwise the chords are rebuilt before the event
        /// fires, so handlers read current HorizontalSplitterLegths.
        /// </summary>
        public Point CenterLineMovablePoint
        {
            get { return _centerLineMovablePoint; }
            set
            {
                if (_centerLineMovablePoint != value)
                {
                    _centerLineMovablePoint = value;
                    // Screen syncing applies only to non-empty points and never to the
                    // SimpsonAutoTrace base type.
                    if (!_centerLineMovablePoint.IsEmpty() && BaseType != ItemMetas.MeasureTypes.SimpsonAutoTrace)
                    {
                        _centerLineMovablePoint.SynchToMainMonitorScreen(HostArea);
                    }

                    UpdateSplitters();
                    OnVertexPointChanged();
                }
            }
        }
        /// <summary>
        /// Distance between the two center-line ends. For example, a fixed end at (0,200) and a
        /// movable end at (0,100) give 100.
        /// </summary>
        public double CenterLineLength
        {
            get { return (_centerLineFixedPoint - _centerLineMovablePoint).Length; }
        }
        /// <summary>
        /// Area enclosed by the flattened contour points. The list is wrapped without a change
        /// handler.
        /// </summary>
        public double Area => Polyline.AreaPerimeterCal.Area(new NotificationList<Point>(_splinePoints, null));
        public PathGeometry PathGeometry { get; private set; }
        /// <summary>
        /// Keys 1 to 20 map to chord lengths. CreateSplitters replaces the dictionary each time it
        /// runs, and the new one stays empty unless exactly 20 chord pairs are found.
        /// </summary>
        public Dictionary<Int32, Single> HorizontalSplitterLegths { get; private set; }
        #region Trace Point

        Point _leftPoint;
        Point _rightPoint;
        Point _apexPoint;
        /// <summary>
        /// UpdateControlPoints sets this and the RightPoint and ApexPoint properties from the
        /// first, last and middle vertices. Each of the three raises CenterLineMovablePointChanged
        /// only when its value changes.
        /// </summary>
        public Point LeftPoint
        {
            get { return _leftPoint; }
            internal set
            {
                if (_leftPoint != value)
                {
                    _leftPoint = value;
                    OnVertexPointChanged();
                }
            }
        }
        public Point RightPoint
        {
            get { return _rightPoint; }
            internal set
            {
                if (_rightPoint != value)
                {
                    _rightPoint = value;
                    OnVertexPointChanged();
                }
            }
        }
        public Point ApexPoint
        {
            get { return _apexPoint; }
            internal set
            {
                if (_apexPoint != value)
                {
                    _apexPoint = value;
                    OnVertexPointChanged();
                }
            }
        }
        /// <summary>
        /// Pointer position the next drag offset is measured from. ChooseControlPoint sets it, and
        /// each UpdateControlPoints call moves it forward.
        /// </summary>
        public Point MoveBasedPoint { get; internal set; }
        #endregion

        MovablePointsInfo _movablePtsInfo;
        /// <summary>
        /// Only a different instance raises SplineMovablePointsInfoChanged. Changing fields on the
        /// existing object does not.
        /// </summary>
        public MovablePointsInfo MovablePointsInfo
        {
            get { return _movablePtsInfo; }
            set
            {
                if (!ReferenceEquals(_movablePtsInfo, value))
                {
                    _movablePtsInfo = value;
                    OnSplineMovablePointsInfoChanged();
                }
            }
        }
        private void OnVertexPointChanged()
        {
            var handler = CenterLineMovablePointChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
        private void OnSplineMovablePointsInfoChanged()
        {
            var handler = SplineMovablePointsInfoChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// serialize
        /// centerMovable
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            // The CenterLineMovablePoint child is written only when the base returns an element
            // and the movable end has been set.
            var xmlElem = base.Serialize(xmlDoc);
            if (xmlElem != null && !CenterLineMovablePoint.IsEmpty())
            {
                var xmlCenterPoint = xmlDoc.CreateElement("CenterLineMovablePoint");
                xmlCenterPoint.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "x", CenterLineMovablePoint.X));
                xmlCenterPoint.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "y", CenterLineMovablePoint.Y));
                xmlElem.AppendChild(xmlCenterPoint);
            }
            return xmlElem;
        }
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="context"></param>
        public override void Initailize(XmlElement xmlElement, Object context)
        {
            // Restores the contour from the restored InnerPoints. When a saved movable end exists,
            // the fixed end is recomputed and the end is assigned through the property, which also
            // draws the chords and center line. That branch reads First and Last, so it needs at
            // least one restored point.
            base.Initailize(xmlElement, context);

            var xmlCenterPoint = xmlElement.SelectSingleNode("CenterLineMovablePoint") as XmlElement;
            // The perimeter returned through length is not used here.
            var length = 0.0;
            if (BaseType == ItemMetas.MeasureTypes.SimpsonPath || BaseType == ItemMetas.MeasureTypes.SimpsonAutoTrace)
            {
                // Uses the same tension 0.5, closed figure and 0.005 tolerance as UpdateSpline, so
                // a reloaded contour matches a live one.
                _spline = CreateSpline(InnerPoints, 0.5, null, true, false, 0.005, ref length, ref _splinePoints);
            }
            else
            {
                _spline = CreateLine(new PointCollection(InnerPoints), true, ref length, ref _splinePoints);
            }

            if (xmlCenterPoint != null)
            {
                _centerLineFixedPoint = new Point
                {
                    X = (InnerPoints.Last().X + InnerPoints.First().X) * 0.5,
                    Y = (InnerPoints.Last().Y + InnerPoints.First().Y) * 0.5
                };
                CenterLineMovablePoint = new Point(SerializeHelper.ParseAttributeValue(xmlCenterPoint, "x", 0D),
                    SerializeHelper.ParseAttributeValue(xmlCenterPoint, "y", 0D));
            }
            else
            {
                //Synch for old version
                PathGeometry.Clear();
                // With no saved movable end, only the contour is drawn and no chords exist.
                PathGeometry.AddGeometry(_spline);
            }
        }

        /// <summary>
        /// Add sample point then refresh
        /// </summary>
        /// <param name="point"></param>
        public override void AddPoint(Point point)
        {
            // Each point change rebuilds the contour immediately unless the breaker is paused.
            base.AddPoint(point);
            UpdateSpline();
        }
        /// <summary>
        /// Remove sample point then refresh
        /// </summary>
        /// <param name="point"></param>
        public override void RemovePoint(Point point)
        {
            base.RemovePoint(point);
            UpdateSpline();
        }
        /// <summary>
        /// Update active point than refresh
        /// </summary>
        /// <param name="point"></param>
        public override void UpdateActivePoint(Point point)
        {
            // Sets ActivePoint directly without calling the base method, then rebuilds.
            ActivePoint = point;
            UpdateSpline();
        }
        /// <summary>
        /// Make spline
        /// </summary>
        public void FixedSpline()
        {
            // Anchors the center line and draws the chords for the finished trace. It does nothing
            // when there are no points.
            if (InnerPoints.Count > 0)
            {
                PathGeometry.Clear();
                PathGeometry.AddGeometry(_spline);

                // For example, a first point at (10,200) and a last point at (90,200) give a fixed
                // end at (50,200).
                _centerLineFixedPoint = new Point
                {
                    X = (InnerPoints.Last().X + InnerPoints.First().X) * 0.5,
                    Y = (InnerPoints.Last().Y + InnerPoints.First().Y) * 0.5
                };
                //important !
                //Y值为最小的点为图的中间点
                Point temp = new Point(0, Double.PositiveInfinity);
                if (BaseType == ItemMetas.MeasureTypes.SimpsonAutoTrace)
                {
                    // The middle sample is used; with 7 points, that is index 3. Other base types
                    // take the point with the smallest Y, and the strict comparison keeps the
                    // first one on ties.
                    temp = InnerPoints[InnerPoints.Count >> 1];
                }
                else
                {
                    foreach (Point point in InnerPoints)
                    {
                        if (point.Y < temp.Y)
                            temp = point;
                    }
                }

                CenterLineMovablePoint = temp;
                // The setter rebuilds chords only when the value changes, so this call still draws
                // them when temp equals the current movable end.
                UpdateSplitters();
            }
        }

        /// <summary>
        /// Adjust the end point to right
        /// </summary>
        /// <param name="point"></param>
        public void AdjustEndPoint(Point point)
        {
            // Snaps the movable end to the nearest flattened contour point, keeping the first one
            // found on ties. If _splinePoints is empty, the given point is used unchanged.
            if (InnerPoints.Count > 0)
            {
                Point tempPoint = point;
                Double temp = Double.PositiveInfinity;
                foreach (Point pointInner in _splinePoints)
                {
                    double value = (point - pointInner).Length;
                    if (value < temp)
                    {
                        temp = value;
                        tempPoint = pointInner;
                    }
                }
                CenterLineMovablePoint = tempPoint;
            }
        }

        /// <summary>
        /// Update spline
        /// </summary>
        private void UpdateSpline()
        {
            // While a LockOnPointsChanged lock is held, the contour, _splinePoints and
            // PathGeometry are left as they are.
            if (_breaker.Paused)
            {
                return;
            }
            Double length = 0D;
            if (BaseType == ItemMetas.MeasureTypes.SimpsonPath || BaseType == ItemMetas.MeasureTypes.SimpsonAutoTrace)
            {
                _spline = CreateSpline(InnerPoints, 0.5, null, true, false, 0.005, ref length, ref _splinePoints);
            }
            else
            {
                _spline = CreateLine(new PointCollection(InnerPoints), true, ref length, ref _splinePoints);
            }

            // When no points exist, CreateSpline and CreateLine return null, and PathGeometry
            // keeps its previous content.
            if (_spline != null && _splinePoints != null)
            {
                PathGeometry.Clear();
                PathGeometry.AddGeometry(_spline);
            }
        }
        /// <summary>
        /// Locks the on points changed.
        /// </summary>
        /// <returns></returns>
        internal IDisposable LockOnPointsChanged()
        {
            // Dispose the returned object to end the pause. The breaker was given UpdateSpline
            // when it was constructed.
            return _breaker.PauseProcessing();
        }
        /// <summary>
        /// Update splitters
        /// </summary>
        private void UpdateSplitters()
        {
            // Redraws in a fixed order: contour, then chords, then center line. When InnerPoints
            // is empty, the geometry is left cleared.
            if (PathGeometry != null && _spline != null && !_centerLineMovablePoint.IsEmpty())
            {//all imported
                PathGeometry.Clear();
                if (InnerPoints.Count > 0)
                {
                    PathGeometry.AddGeometry(_spline);
                    CreateSplitters();
                    LineGeometry centerLine = new LineGeometry(_centerLineFixedPoint, _centerLineMovablePoint);
                    PathGeometry.AddGeometry(centerLine);
                }
            }
        }
        /// <summary>
        /// 创建20条与中线垂直的线段
        /// </summary>
        private void CreateSplitters()
        {
            if (_spline != null && !_centerLineFixedPoint.IsEmpty() && !_centerLineMovablePoint.IsEmpty())
            {//all imported
                // Example: with the fixed end at (0,200) and the movable end at (0,100), direction
                // is (0,-100).
                Vector direction = _centerLineMovablePoint - _centerLineFixedPoint;

                // Signed angle in degrees from a horizontal reference vector to the center line.
                // In the example the reference is (-50,0), and AngleBetween gives 90, so
                // angleToVertical is 0 and the chords need no rotation.
                double angle = Vector.AngleBetween(new Point(-50, _centerLineFixedPoint.Y) - _centerLineFixedPoint, direction);
                double angleToVertical = 90 - angle;
                // Chord spacing; in the example, 100 / 20 = 5.
                double length = direction.Length / 20;
                HorizontalSplitterLegths = new Dictionary<int, float>(20);
                //垂线段
                PathGeometry vGeomtry = new PathGeometry();
                for (var i = 1; i <= 20; i++)
                {
                    // Each chord is centered in its slice. In the example, chord 1 sits at y=197.5
                    // and chord 20 at y=102.5.
                    double y = _centerLineFixedPoint.Y - length * (i - 1) - length / 2;
                    LineGeometry line = new LineGeometry(new Point(-50, y), new Point(50, y));
                    // Rotating about the fixed end turns the horizontal chords perpendicular to a
                    // tilted center line.
                    line.Transform = new RotateTransform(-angleToVertical, _centerLineFixedPoint.X, _centerLineFixedPoint.Y);
                    vGeomtry.AddGeometry(line);
                }
                // Yields one point for each separate overlap region between the chords and the
                // contour.
                Point[] interSectionPoints = GetIntersectionPoints(vGeomtry, _spline);
                var top = new List<Point>();
                var down = new List<Point>();
                //根据角度区分点的范围
                foreach (var point in interSectionPoints)
                {
                    // The point and the center line's midpoint are both scaled by 1000, which
                    // leaves the angle's sign unchanged. A sign of 0 or more puts the point in
                    // top, and a negative sign puts it in down.
                    var newPoint = point;
                    newPoint.X = newPoint.X * 1000;
                    newPoint.Y = newPoint.Y * 1000;
                    var data = Vector.AngleBetween(
                        newPoint - new Point(((_centerLineFixedPoint.X + _centerLineMovablePoint.X) / 2 * 1000),
                            (_centerLineFixedPoint.Y + _centerLineMovablePoint.Y) / 2 * 1000), direction);
                    if (data >= 0)
                    {
                        top.Add(point);
                    }
                    else
                    {
                        down.Add(point);
                    }
                }
                // Both sides are sorted by position along the center line's axis (theta converted
                // to radians), so the i-th top point pairs with the i-th down point.
                var topList =
                    top.OrderBy(
                        x => RotaeY(x, _centerLineFixedPoint, angleToVertical * Math.PI / 180))
                        .ToList();
                var downList =
                    down.OrderBy(
                        point =>
                            RotaeY(point, _centerLineFixedPoint, angleToVertical * Math.PI / 180))
                        .ToList();
                // Chords are recorded and drawn only when each side has exactly 20 crossings.
                // Otherwise the new dictionary stays empty.
                if (topList.Count == downList.Count && topList.Count == 20)
                    for (var i = 0; i < 20; i++)
                    {
                        HorizontalSplitterLegths[i + 1] = (float)(topList[i] - downList[i]).Length;
                        PathGeometry.AddGeometry(new LineGeometry(topList[i], downList[i]));
                    }
            }
        }

        /// <summary>
        /// Y coordinate of point after rotation about cenPoint by theta radians. With theta 0 it
        /// returns point.Y unchanged.
        /// </summary>
        private static double RotaeY(Point point, Point cenPoint, double theta)
        {
            return (Math.Sin(theta) * (point.X - cenPoint.X) + Math.Cos(theta) * (point.Y - cenPoint.Y) + cenPoint.Y);
        }
        /// <summary>
        /// Get intersection points of geometry g1 and g2
        /// </summary>
        /// <param name="g1"></param>
        /// <param name="g2"></param>
        /// <returns></returns>
        private static Point[] GetIntersectionPoints(Geometry g1, Geometry g2)
        {
            // A 0.01-wide pen turns both line geometries into thin areas, so their intersection
            // becomes small regions. Each flattened figure's bounding-box center is taken as one
            // crossing.
            var widenG1 = g1.GetWidenedPathGeometry(new Pen(Brushes.Black, 0.01));
            var widenG2 = g2.GetWidenedPathGeometry(new Pen(Brushes.Black, 0.01));
            var cg = new CombinedGeometry(GeometryCombineMode.Intersect, widenG1, widenG2);
            var flattenGeo = cg.GetFlattenedPathGeometry();
            var points = new Point[flattenGeo.Figures.Count];
            for (var i = 0; i < flattenGeo.Figures.Count; i++)
            {
                var geo = new PathGeometry { Figures = new PathFigureCollection { flattenGeo.Figures[i] } };
                var bounds = geo.Bounds;
                points[i] = new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
            }
            return points;
        }
        /// <summary>
        /// Create Spline
        /// </summary>
        /// <param name="sourcePoints"></param>
        /// <param name="tension"></param>
        /// <param name="tensions"></param>
        /// <param name="isClosed"></param>
        /// <param name="isFilled"></param>
        /// <param name="tolerance"></param>
        /// <param name="length"></param>
        /// <param name="splinePoints"></param>
        /// <returns></returns>
        private PathGeometry CreateSpline(IReadableList<Point> sourcePoints, Double tension, IReadableList<Double> tensions, Boolean isClosed, Boolean isFilled, Double tolerance, ref Double length, ref PointCollection splinePoints)
        {
            // length is reset first. With no source points, null is returned and splinePoints is
            // left unchanged.
            length = 0D;
            if (sourcePoints == null || sourcePoints.Count < 1)
            {
                return null;
            }
            var dest = new[] { new Point(0.0, 0.0) };
            // The points returned by Spline.Create become one polyline, and the figure starts at
            // the first source point.
            var pts = Spline.Create(sourcePoints, tension, tensions, isClosed, tolerance, true, ref length, dest);
            var polySegment = new PolyLineSegment
            {
                Points = new PointCollection(pts)
            };
            var figure = new PathFigure
            {
                IsClosed = isClosed,
                IsFilled = true,
                StartPoint = sourcePoints[0]
            };
            figure.Segments.Add(polySegment);

            var pg = new PathGeometry();
            pg.Figures.Add(figure);
            // Keeps a copy of the curve points for Area and AdjustEndPoint.
            splinePoints = new PointCollection(pts);
            return pg;
        }
        /// <summary>
        /// Straight-edged version of CreateSpline that also sums the perimeter. For the square
        /// (0,0),(10,0),(10,10),(0,10), the edges give 30 and the closing edge adds 10, for 40. The
        /// closing edge counts only when there are more than 2 points.
        /// </summary>
        private PathGeometry CreateLine(PointCollection pts, Boolean isClosed, ref Double length, ref PointCollection splinePoints)
        {
            length = 0D;
            if (pts == null || pts.Count < 1)
            {
                return null;
            }
            var polySegment = new PolyLineSegment();
            var figure = new PathFigure
            {
                IsClosed = isClosed,
                IsFilled = true,
                StartPoint = pts[0]
            };
            polySegment.Points = pts;
            figure.Segments.Add(polySegment);

            var pg = new PathGeometry();
            pg.Figures.Add(figure);

            for (var index = 1; index < pts.Count; index++)
            {
                length += (pts[index] - pts[index - 1]).Length;
            }
            if (isClosed && pts.Count > 2)
            {
                length += (pts[pts.Count - 1] - pts[0]).Length;
            }

            splinePoints = new PointCollection(polySegment.Points);
            return pg;
        }
        /// <summary>
        /// Samples one cubic segment from pt1 to pt2, using tangents t1*(pt2-pt0) and t2*(pt3-pt1).
        /// It appends the samples to points and returns their summed chord length. At t=0 the cubic
        /// equals pt1 and at t=1 it equals pt2, so pt1 is not added again.
        /// </summary>
        protected static Double Segment(IList<Point> points, Point pt0, Point pt1, Point pt2, Point pt3, Double t1, Double t2, Double tolerance)
        {
            var length = 0D;
            var txx1 = t1 * (pt2.X - pt0.X);
            var tyy1 = t1 * (pt2.Y - pt0.Y);
            var txx2 = t2 * (pt3.X - pt1.X);
            var tyy2 = t2 * (pt3.Y - pt1.Y);
            var ax = txx1 + txx2 + 2 * pt1.X - 2 * pt2.X;
            var ay1 = tyy1 + tyy2 + 2 * pt1.Y - 2 * pt2.Y;
            var bx = -2 * txx1 - txx2 - 3 * pt1.X + 3 * pt2.X;
            var by = -2 * tyy1 - tyy2 - 3 * pt1.Y + 3 * pt2.Y;
            var cx = txx1;
            var cy = tyy1;
            var dx = pt1.X;
            var dy = pt1.Y;
            // Sample count grows with the Manhattan distance between the ends. For pt1 (0,0), pt2
            // (1,0) and tolerance 0.25, n is 4 and the samples fall at t = 1/3, 2/3 and 1. When n
            // is 1 or less, nothing is added and 0 is returned.
            var n = (Int32)((Math.Abs(pt1.X - pt2.X) + Math.Abs(pt1.Y - pt2.Y)) / tolerance);
            for (var i = 1; i < n; i++)
            {
                var t = (Double)i / (n - 1);
                var point = new Point(ax * t * t * t + bx * t * t + cx * t + dx, ay1 * t * t * t + by * t * t + cy * t + dy);
                if (i == 1)
                {
                    length += (point - pt1).Length;
                }
                else
                {
                    length += (point - points[points.Count - 1]).Length;
                }
                points.Add(point);
            }
            return length;
        }

        #region Movable...
        /// <summary>
        /// Picks the vertex nearest to point and the index range a drag will move, then stores both
        /// in MovablePointsInfo. It returns false for an even point count, which includes zero.
        /// </summary>
        public Boolean ChooseControlPoint(Point point)
        {
            var count = this.InnerPoints.Count;
            if (count < 0 || count % 2 == 0)
            {
                return false;
            }
            var aveLength = 0.0;
            for (var index = 1; index < count; index++)
            {
                aveLength += (InnerPoints[index] - InnerPoints[index - 1]).Length;
            }
            // Average spacing between consecutive vertices.
            aveLength /= count - 1;

            var index0 = 0;
            var minLen2 = (point - InnerPoints[0]).LengthSquared;
            for (var index = 1; index < count; index++)
            {
                var len2 = (point - InnerPoints[index]).LengthSquared;
                if (len2 < minLen2)
                {
                    minLen2 = len2;
                    index0 = index;
                }
            }
            var minLen = Math.Sqrt(minLen2);
            // Range grows with how far the pointer is from the nearest vertex. Example: count 21,
            // average spacing 10 and distance 30 give atan(1)/π·21 = 5.25, so the offset is 5. It
            // is then capped at countHalf−1, which is 9.
            var offset = (Int32)(Math.Atan(minLen / aveLength / 3) / Math.PI * count);
            var countHalf = count >> 1;
            offset = offset > countHalf - 1 ? countHalf - 1 : offset;
            var offsetStartIndex = index0 - offset;
            var offsetEndIndex = index0 + offset;
            // The first vertex gets range [0, offset] and the last gets [count−1−offset, count−1].
            // The left half is clamped to [1, countHalf−1] and the right half to [countHalf+1,
            // count−2]. Example: index0 3 with offset 5 becomes [1, 8].
            if (index0 == 0 || count - 1 == index0)
            {
                offsetStartIndex = index0 == 0 ? index0 : offsetStartIndex;
                offsetEndIndex = count - 1 == index0 ? index0 : offsetEndIndex;
            }
            else if (index0 < countHalf)
            {
                offsetStartIndex = offsetStartIndex <= 0 ? 1 : offsetStartIndex;
                offsetEndIndex = offsetEndIndex >= countHalf - 1 ? countHalf - 1 : offsetEndIndex;
            }
            else if (index0 > countHalf)
            {
                offsetStartIndex = offsetStartIndex < countHalf + 1 ? countHalf + 1 : offsetStartIndex;
                offsetEndIndex = offsetEndIndex > count - 2 ? count - 2 : offsetEndIndex;
            }
            else
            {//ctrlpoint
                //NOTE:In[1,Count-2]
                offsetStartIndex = 1;
                offsetEndIndex = count - 2;
            }
            MovablePointsInfo = new MovablePointsInfo
            {
                Index = index0,
                Start = offsetStartIndex,
                End = offsetEndIndex
            };
            MoveBasedPoint = point;
            return true;
            //[offsetStartIndex,offsetEndIndex] need moveable
        }
        /// <summary>
        /// Applies the drag from MoveBasedPoint to point on the range chosen by ChooseControlPoint,
        /// then rebuilds the contour. It does nothing for an even count, when no range was chosen,
        /// for an index outside the points, or when the move is under 1e-06.
        /// </summary>
        public void UpdateControlPoints(Point point)
        {
            var count = this.InnerPoints.Count;
            if (count < 0 || count % 2 == 0)
            {
                return;
            }
            var half = count >> 1;
            if (this.MovablePointsInfo == null)
            {
                return;
            }
            var index0 = this.MovablePointsInfo.Index;
            if (index0 < 0 || index0 >= count)
            {
                return;
            }
            if (point.AlmostEquals(MoveBasedPoint, 1e-06))//distance
            {
                return;
            }

            var offset = point - MoveBasedPoint;
            var radio = (Double)0.0;
            var start = this.MovablePointsInfo.Start;
            var end = this.MovablePointsInfo.End;
            // Dragging the apex scales every vertex in the range away from the base line, which
            // joins the first and last vertices.
            if (index0 == half)//center
            {//pts in line
                var deta = 2.2204e-16;
                var cenLineStartPt = InnerPoints[0];
                var cenLineEndPt = InnerPoints[count - 1];
                // The tiny term, about double machine epsilon, keeps the denominator nonzero when
                // the first and last points share an X.
                var k1 = (cenLineStartPt.Y - cenLineEndPt.Y) / (cenLineStartPt.X - cenLineEndPt.X + deta);
                var b1 = cenLineStartPt.Y - k1 * cenLineStartPt.X;


                var movePointX = (Double)0;
                var k0 = (Double)0;
                var parallel = false;
                // For a purely vertical drag, the foot on the base line is taken directly below or
                // above the apex.
                if (offset.X.AlmostEquals(0, 1e-06))//vertical
                {//x
                    movePointX = InnerPoints[index0].X;
                }
                else
                {
                    // Line through the apex along the drag direction. The foot is where this line
                    // meets the base line.
                    k0 = offset.Y / offset.X;
                    var b0 = InnerPoints[index0].Y - k0 * InnerPoints[index0].X;
                    // A drag parallel to the base line never meets it, so the apex's height is
                    // measured straight down the Y axis instead.
                    parallel = k0 == k1;
                    movePointX = parallel ? InnerPoints[index0].X : (b1 - b0) / (k0 - k1);
                }
                var movePointY = k1 * movePointX + b1;
                var pastHeight = InnerPoints[index0].Y - movePointY;

                var newPointX = InnerPoints[index0].X + offset.X;
                var newPointY = InnerPoints[index0].Y + offset.Y;
                var newPoint = new Point(newPointX, newPointY);

                var newDistance = Math.Sqrt(Math.Pow(newPointX - movePointX, 2) + Math.Pow(newPointY - movePointY, 2));
                var pastDistance = Math.Sqrt(Math.Pow(InnerPoints[index0].X - movePointX, 2) + Math.Pow(InnerPoints[index0].Y - movePointY, 2));
                // Scale factor for the apex's distance from its foot. Example: base line y=0 and
                // apex (50,-40) dragged by (0,-10) give 50/40, which is 1.25.
                radio = newDistance / pastDistance;
                // The apex takes the full offset, and the rest of the range follows through the
                // scale factor.
                InnerPoints[index0] = newPoint;

                for (var index = start; index <= end; index++)
                {
                    if (index != index0)
                    {
                        if (offset.X.AlmostEquals(0, 1e-06))//vertical
                        {//x
                            movePointX = InnerPoints[index].X;
                            movePointY = k1 * movePointX + b1;
                        }
                        else if (parallel)
                        {
                            // Each vertex follows the drag in proportion to its height over the
                            // base line, which is what the projection gives for any other drag.
                            movePointY = k1 * InnerPoints[index].X + b1;
                            InnerPoints[index] += (InnerPoints[index].Y - movePointY) / pastHeight * offset;
                            continue;
                        }
                        else
                        {
                            var b0 = InnerPoints[index].Y - k0 * InnerPoints[index].X;
                            movePointX = (b1 - b0) / (k0 - k1);
                            movePointY = k1 * movePointX + b1;
                        }
                        // Moves the vertex away from its own foot by the scale factor. In the
                        // example, (30,-20) with foot (30,0) becomes (30,-25).
                        var movableX = movePointX - radio * (movePointX - InnerPoints[index].X);
                        var movableY = movePointY - radio * (movePointY - InnerPoints[index].Y);

                        InnerPoints[index] = new Point(movableX, movableY);
                    }
                }
            }
            else
            {//all move as target pts
                var movableRadio = 0.2;
                for (var index = start; index <= end; index++)
                {
                    // Weight falls with distance in indices from the grabbed vertex. The grabbed
                    // vertex gets 1/0.2, capped to 1, so it follows the full offset; a neighbor
                    // gets about 0.83, and one two steps away about 0.45.
                    radio = 1.0 / (Math.Abs(index - index0) + movableRadio);//1/(distnace+0.2)
                    radio = radio > 1.0 ? 1.0 : radio;
                    var newPoint = InnerPoints[index] + radio * offset;
                    InnerPoints[index] = newPoint;
                }
            }

            // MoveBasedPoint advances so the next call applies only the new increment. The left,
            // right and apex points are refreshed from the first, last and middle vertices before
            // the contour is rebuilt.
            MoveBasedPoint = point;
            LeftPoint = InnerPoints[0];
            RightPoint = InnerPoints[count - 1];
            ApexPoint = InnerPoints[count >> 1];

            UpdateSpline();
        }
        #endregion

        /// <summary>
        /// Returns null for any object that is not a SimpsonPathFeature.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var feature = obj as SimpsonPathFeature;
            if (feature != null)
            {
                var xmlElement = feature.Serialize(xmlDocument);
                return xmlElement;
            }
            return null;
        }

        /// <summary>
        /// The context argument is not passed on; Initailize receives null. Returns null when there
        /// is no element.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var feature = new SimpsonPathFeature();
                feature.Initailize(xmlElement, null);
                return feature;
            }
            return null;
        }
    }
}
