/*
 * Builds the drawable path for a polyline measurement shape from the point collection of its base
 * class, as straight segments or, when SplineTension is non-zero, as a sampled cardinal spline.
 * OnUpdateGeometry picks the builder and stores the resulting PathGeometry, which DefiningGeometry
 * hands to the Shape for stroking. The spline builder first trims a near-duplicate last point and
 * an end point that loops back to the start. It then fills one PolyLineSegment with points sampled
 * from a cubic curve for each pair of neighbouring points. Both builders also total the length of
 * what they produce.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DicomDisplayPlugin.View.DicomDisplayer.Shapes
{
    /// <summary>
    /// Represents a series of connected straight and curved lines that can be stroked with a pen in a Windows Presentation Foundation (WPF) application.
    /// </summary>
    public class MeasureDicomPolyline : MeasureShapeBase
    {
        #region Public property

        /// <summary>
        /// No AffectsRender option: the value matters only when OnUpdateGeometry next runs.
        /// </summary>
        public static readonly DependencyProperty IsClosedProperty
            = DependencyProperty.Register("IsClosed", typeof(bool), typeof(MeasureDicomPolyline),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty SplineTensionProperty
            = DependencyProperty.Register("SplineTension", typeof(double), typeof(MeasureDicomPolyline),
                new FrameworkPropertyMetadata(0d));

        /// <summary>
        /// Gets or sets an IsClosed of the Polyline object.
        /// </summary>
        public bool IsClosed
        {
            get { return (bool)GetValue(IsClosedProperty); }
            set { SetValue(IsClosedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the spline tension; zero draws straight segments.
        /// </summary>
        public double SplineTension
        {
            get { return (double)GetValue(SplineTensionProperty); }
            set { SetValue(SplineTensionProperty, value); }
        }

        /// <summary>
        /// Gets the geometry used to draw this object.
        /// </summary>
        public PathGeometry PathGeometry { get; protected set; }

        /// <summary>
        /// Returns the main geometry of the object
        /// </summary>
        protected override Geometry DefiningGeometry => PathGeometry;

        #endregion

        #region Public Method

        /// <summary>
        /// Initializes a new instance of this type.
        /// </summary>
        public MeasureDicomPolyline()
        {
            PathGeometry = new PathGeometry();
        }

        #endregion

        #region Protected Method

        /// <summary>
        /// Binds to the underlying ViewModel.
        /// </summary>
        protected override void SetViewModelBinding()
        {
            base.SetViewModelBinding();

            // Source is the DataContext object at the time of this call, not a live lookup, so a
            // later DataContext change needs this method to run again; one-way means the view
            // follows the view model but never writes back.
            var binding = new Binding("IsClosed")
            {
                Mode = BindingMode.OneWay,
                Source = DataContext
            };
            SetBinding(IsClosedProperty, binding);
        }

        /// <summary>
        /// Release the ViewModel binding
        /// </summary>
        protected override void ClearViewModelBinding()
        {
            base.ClearViewModelBinding();

            BindingOperations.ClearBinding(this, IsClosedProperty);
        }

        protected override void OnUpdateGeometry()
        {
            base.OnUpdateGeometry();

            var length = 0d;

            // Any non-zero tension selects the spline, and exactly zero uses straight segments. A
            // null result (no points) becomes an empty path, so DefiningGeometry never returns
            // null.
            if (Math.Abs(SplineTension - 0) > 0)
            {
                PathGeometry = CreateSpline(Points, SplineTension, null, IsClosed, false, 0.25, ref length) ??
                               new PathGeometry();
            }
            else
            {
                PathGeometry = CreateLine(Points, IsClosed, ref length) ?? new PathGeometry();
            }
        }

        protected override List<Geometry> OnUpdateCalliperGeometry()
        {
            return base.OnUpdateCalliperGeometry();
        }

        #endregion

        #region Private Method

        /// <summary>
        /// 折线草图
        /// </summary>
        /// <param name="pts">折线坐标集合</param>
        /// <param name="isClosed">是否封闭</param>
        /// <param name="length">折线草图的长度</param>
        /// <returns>返回折线的Geometry</returns>
        private static PathGeometry CreateLine(PointCollection pts, bool isClosed, ref double length)
        {
            // Reset first so an empty input reports a length of zero.
            length = 0;
            if (pts == null || pts.Count < 1)
            {
                return null;
            }

            var seg = new PolyLineSegment();
            var lineGeometry = new PathFigure
            {
                IsClosed = isClosed,
                IsFilled = true,
                StartPoint = pts[0]
            };

            // The segment's points include pts[0] itself, so it begins with a zero-length step
            // from StartPoint to the same point.
            seg.Points = pts;
            lineGeometry.Segments.Add(seg);

            var pg = new PathGeometry();
            pg.Figures.Add(lineGeometry);

            //计算曲线长度
            for (var i = 1; i < pts.Count; i++)
            {
                length += (pts[i] - pts[i - 1]).Length;
            }

            // The closing edge counts only with three or more points. Example: (0,0), (3,4), (3,0)
            // closed gives 5 + 4 + 3 = 12.
            if (isClosed && pts.Count > 2)
            {
                length += (pts[pts.Count - 1] - pts[0]).Length;
            }

            return pg;
        }

        private static PathGeometry CreateSpline(PointCollection sourcePoints,
                                                                                       double tension,
                                                                                       DoubleCollection tensions,
                                                                                       bool isClosed,
                                                                                       bool isFilled,
                                                                                       double tolerance,
                                                                                       ref double length)
        {
            length = 0;

            if (sourcePoints == null || sourcePoints.Count < 1)
            {
                return null;
            }
            // seg starts empty and is filled by the Segment calls below; the figure starts at the
            // first source point.
            var seg = new PolyLineSegment();
            var lineGeometry = new PathFigure
            {
                IsClosed = isClosed,
                IsFilled = true,
                StartPoint = sourcePoints[0]
            };

            lineGeometry.Segments.Add(seg);

            var pg = new PathGeometry();
            pg.Figures.Add(lineGeometry);
            // A single point yields a figure with only its start point and no sampled points.
            if (sourcePoints.Count < 2)
            {
                return pg;
            }

            // Works on a copy, so trimming never alters the caller's collection.
            var pts = new PointCollection(sourcePoints);

            //防止最后两个点重合的情况
            if ((pts[pts.Count - 1] - pts[pts.Count - 2]).Length < 0.005)
            {
                pts.RemoveAt(pts.Count - 1);
            }

            // A path whose end comes back within 5 px of its start drops that end point; closing
            // then depends on isClosed wrapping to pts[0].
            if (IsCurveClosed(pts))
            {
                pts.RemoveAt(pts.Count - 1);
            }

            if (pts.Count < 2)
            {
                return pg;
            }

            // With two points the missing neighbours come from the points themselves. An open
            // curve repeats each end, and a closed one runs out along one segment and back along
            // another with the neighbours swapped.
            if (pts.Count == 2)
            {
                if (!isClosed)
                {
                    length += Segment(seg.Points, pts[0], pts[0], pts[1], pts[1], tension, tension, tolerance);
                }
                else
                {
                    length += Segment(seg.Points, pts[1], pts[0], pts[1], pts[0], tension, tension, tolerance);
                    length += Segment(seg.Points, pts[0], pts[1], pts[0], pts[1], tension, tension, tolerance);
                }
            }
            else
            {
                // Per-point tensions, when given, are cycled by index modulo their count, so a
                // shorter list repeats; otherwise the single tension applies to every segment.
                var useTensions = tensions != null && tensions.Count > 0;
                for (var i = 0; i < pts.Count; i++)
                {
                    var t0 = useTensions ? tensions[i % tensions.Count] : tension;
                    var t1 = useTensions ? tensions[(i + 1) % tensions.Count] : tension;
                    if (i == 0)
                    {
                        // Each segment from pts[i] to pts[i+1] needs a point before and one after
                        // for its tangents. At open ends the end point stands in for the missing
                        // neighbour, while a closed curve wraps round instead.
                        length += Segment(seg.Points, isClosed ? pts[pts.Count - 1] : pts[0], pts[0],
                            pts[1], pts[2], t0, t1, tolerance);
                    }
                    else if (i == pts.Count - 2)
                    {
                        length += Segment(seg.Points, pts[i - 1], pts[i], pts[i + 1], isClosed ? pts[0] : pts[i + 1],
                            t0, t1, tolerance);
                    }
                    else if (i == pts.Count - 1)
                    {
                        // The segment from the last point back to the first exists only for closed
                        // curves.
                        if (isClosed)
                        {
                            length += Segment(seg.Points, pts[i - 1], pts[i], pts[0], pts[1], t0, t1, tolerance);
                        }
                    }
                    else
                    {
                        length += Segment(seg.Points, pts[i - 1], pts[i], pts[i + 1], pts[i + 2], t0, t1, tolerance);
                    }
                }
            }

            return pg;
        }

        /// <summary>
        /// True only for more than three points whose last lies under 5 px from the first; three or
        /// fewer points never count as closed.
        /// </summary>
        internal static bool IsCurveClosed(PointCollection points)
        {
            if (points.Count > 3)
            {
                return (points[points.Count - 1] - points[0]).Length < 5;
            }

            return false;
        }

        /// <summary>
        /// Samples one cubic Hermite segment from pt1 to pt2 with tangents t1·(pt2−pt0) and
        /// t2·(pt3−pt1). It appends the samples to points and returns the length of the resulting
        /// polyline.
        /// </summary>
        private static double Segment(
             IList<Point> points,
             Point pt0,
             Point pt1,
             Point pt2,
             Point pt3,
             double t1,
             double t2,
             double tolerance)
        {
            var length = 0.0d;
            var dCX = t1 * (pt2.X - pt0.X);
            var dCY = t1 * (pt2.Y - pt0.Y);
            var dDX = t2 * (pt3.X - pt1.X);
            var dDY = t2 * (pt3.Y - pt1.Y);
            // Cubic coefficients in powers of dR: x/y for dR³, dPX/dPY for dR², the first tangent
            // for dR, and pt1 as the constant, so dR = 0 gives pt1 and dR = 1 gives pt2.
            var x = dCX + dDX + 2 * pt1.X - 2 * pt2.X;
            var y = dCY + dDY + 2 * pt1.Y - 2 * pt2.Y;
            var dPX = -2 * dCX - dDX - 3 * pt1.X + 3 * pt2.X;
            var dPY = -2 * dCY - dDY - 3 * pt1.Y + 3 * pt2.Y;
            var dCCX = dCX;
            var dCCY = dCY;
            var dBBX = pt1.X;
            var dBBY = pt1.Y;
            // The sample count is the Manhattan distance divided by the tolerance, truncated.
            // Example: pt1 (0,0), pt2 (10,0) and tolerance 0.25 give z = 40, so 39 points are
            // added at dR = 1/39 up to 1, the last one on pt2. pt1 is never added, since it
            // already ends the previous segment or is the figure start. When z is 1 or less
            // nothing is added and the length is 0.
            var z = (int)((Math.Abs(pt1.X - pt2.X) + Math.Abs(pt1.Y - pt2.Y)) / tolerance);
            for (var i = 1; i < z; i++)
            {
                var dR = (double)i / (z - 1);
                var pf = new Point(x * dR * dR * dR + dPX * dR * dR + dCCX * dR + dBBX,
                    y * dR * dR * dR + dPY * dR * dR + dCCY * dR + dBBY);
                if (i == 1)
                {
                    // The first step is measured from pt1, and later steps from the point appended
                    // on the previous pass, which is the list's last entry.
                    length += (pf - pt1).Length;
                }
                else
                {
                    length += (pf - points[points.Count - 1]).Length;
                }

                points.Add(pf);
            }
            return length;
        }

        #endregion
    }
}
