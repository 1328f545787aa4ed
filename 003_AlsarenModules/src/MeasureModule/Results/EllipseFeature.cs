/*
 * Holds a drawn ellipse as four points: 0 and 1 are the ends of the x-axis, and 2 and 3 are the
 * ends of the y-axis, set on the perpendicular through the x-axis midpoint. The adjust methods
 * recompute the y-axis from a dragged point and commit the change only when the rotated ellipse's
 * bounding box fits inside a given area. Radii, area and perimeter are derived from the points on
 * every read, and static hooks turn the feature into XML and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Items;
using System.Windows.Media;

namespace Alsaren.Modules.MeasureModule.Results
{
    public class EllipseFeature : GeometryFeature
    {
        #region Members & Properties

        private static readonly string _typeName = "Measure.EllipseFeature";

        public double XAxisLength
        {
            get
            {
                if (InnerPoints != null && InnerPoints.Count >= 2)
                {
                    return (InnerPoints[1] - InnerPoints[0]).Length;
                }
                return 0;
            }
        }

        public double YAxisLength
        {
            get
            {
                if (InnerPoints != null && InnerPoints.Count >= 4)
                {
                    return (InnerPoints[3] - InnerPoints[2]).Length;
                }
                return 0;
            }
        }

        /// <summary>
        /// 椭圆面积
        /// </summary>
        public double Area
        {
            get
            {
                if (InnerPoints != null && InnerPoints.Count >= 2)
                {
                    // Pi times both radii; radii of 5 and 5 give about 78.54.
                    return Math.PI * RadiusX * RadiusY;
                }
                return 0;
            }
        }

        /// <summary>
        /// 中心坐标点
        /// </summary>
        public Point Centroid
        {
            get
            {
                // Midpoint of the x-axis, which is also the ellipse centre because the y-axis is
                // built through it.
                return new Point
                {
                    X = (InnerPoints[0].X + InnerPoints[1].X) / 2.0,
                    Y = (InnerPoints[0].Y + InnerPoints[1].Y) / 2.0
                };
            }
        }

        /// <summary>
        /// 椭圆周长
        /// </summary>
        public double Circumference
        {
            get
            {
                double a = RadiusX, b = RadiusY;
                // Here a is the larger radius and b the smaller. The result 2πb + 4(a − b) equals
                // a circle's circumference when a equals b (5 and 5 give about 31.42); 3 and 2
                // give about 16.57.
                if (RadiusX < RadiusY)
                {
                    a = RadiusY;
                    b = RadiusX;
                }
                return 2 * Convert.ToDouble(Math.PI) * b + 4 * (a - b);
            }
        }

        /// <summary>
        /// X轴方向半径
        /// </summary>
        public double RadiusX
        {
            get
            {
                if (InnerPoints.Count < 2) return 0;

                return (InnerPoints[1] - InnerPoints[0]).Length / 2.0;
            }
        }
        /// <summary>
        /// Y轴方向半径
        /// </summary>
        public double RadiusY
        {
            get
            {
                // With any point count other than four the shape is treated as a circle; otherwise
                // the radius is point 2's distance from the centre.
                if (InnerPoints.Count != 4) return RadiusX;
                return (InnerPoints[2] - this.Centroid).Length;
            }
        }

        protected override string TypeName
        {
            get { return _typeName; }
        }

        #endregion

        #region Constructors

        protected EllipseFeature() { }

        public EllipseFeature(Point startPoint, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            // All four points start at the press point, so both axes have zero length until they
            // are adjusted.
            InnerPoints.Add(startPoint);
            InnerPoints.Add(startPoint);
            InnerPoints.Add(startPoint);
            InnerPoints.Add(startPoint);
        }

        public EllipseFeature(Point p1, Point p2, Point p3, Point p4, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            InnerPoints.Add(p1);
            InnerPoints.Add(p2);
            InnerPoints.Add(p3);
            InnerPoints.Add(p4);
            // Unlike the start-point constructor, this one sets the active index to -1, so no
            // point is being dragged.
            ActivePointIndex = -1;
        }

        #endregion

        internal void AdjustPoints(Rect area, Point adjustPoint, bool keepYAxisLength)
        {
            if (InnerPoints.Count != 4)
                return;

            var p3 = this.Points[2];
            var p4 = this.Points[3];

            // Dragging an x-axis end keeps the opposite end, Points[1 − index], fixed and passes
            // adjustPoint as both the x-axis end and the y-adjust point.
            if (ActivePointIndex == 0 || ActivePointIndex == 1)
            {
                CalculateYAxisPoints(ref p3,
                    ref p4,
                    this.Points[1 - this.ActivePointIndex],
                    adjustPoint,
                    adjustPoint,
                    keepYAxisLength);

                var rect = GetBound(this.Points[1 - this.ActivePointIndex], adjustPoint, p3);
                // The change is committed only if the new bounding box lies inside area; otherwise
                // the points stay as they were and the drag has no effect.
                if (area.Contains(rect))
                {
                    this.InnerPoints[this.ActivePointIndex] = adjustPoint;
                    this.InnerPoints[2] = p3;
                    this.InnerPoints[3] = p4;
                }
            }
            else
            {
                // Any other index, including 2, 3 and -1, leaves the x-axis alone and sets the y
                // half length to the pointer's perpendicular distance from the x-axis line.
                CalculateYAxisPoints(ref p3, ref p4,
                    InnerPoints[0], InnerPoints[1],
                    adjustPoint,
                    false);

                var rect = GetBound(InnerPoints[0], InnerPoints[1], p3);
                if (area.Contains(rect))
                {
                    this.InnerPoints[2] = p3;
                    this.InnerPoints[3] = p4;
                }
            }
        }

        /// <summary>
        /// Same logic as the Rect overload, but containment is tested with FillContains against any
        /// geometry. The return value tells whether the points changed; a null area or a point
        /// count other than four returns false.
        /// </summary>
        internal bool AdjustPoints(System.Windows.Media.Geometry area, Point adjustPoint, bool keepYAxisLength)
        {
            if (InnerPoints.Count != 4 || area == null)
                return false;

            var p3 = this.Points[2];
            var p4 = this.Points[3];
            if (ActivePointIndex == 0 || ActivePointIndex == 1)
            {
                CalculateYAxisPoints(ref p3, ref p4,
                    this.Points[1 - this.ActivePointIndex],
                    adjustPoint,
                    adjustPoint,
                    keepYAxisLength);

                var rect = new RectangleGeometry(GetBound(this.Points[1 - this.ActivePointIndex], adjustPoint, p3));
                if (area.FillContains(rect))
                {
                    this.InnerPoints[this.ActivePointIndex] = adjustPoint;
                    this.InnerPoints[2] = p3;
                    this.InnerPoints[3] = p4;
                    return true;
                }
            }
            else
            {
                CalculateYAxisPoints(ref p3, ref p4,
                    InnerPoints[0], InnerPoints[1],
                    adjustPoint,
                    false);

                var rect = new RectangleGeometry(GetBound(InnerPoints[0], InnerPoints[1], p3));
                if (area.FillContains(rect))
                {
                    this.InnerPoints[2] = p3;
                    this.InnerPoints[3] = p4;
                    return true;
                }
            }

            return false;
        }

        public void SetPoints(List<Point> points)
        {
            // Requires exactly four points. They overwrite the current points when four exist and
            // are otherwise appended.
            if (points == null || points.Count != 4)
                return;

            if (this.InnerPoints.Count == 4)
            {
                this.InnerPoints[0] = points[0];
                this.InnerPoints[1] = points[1];
                this.InnerPoints[2] = points[2];
                this.InnerPoints[3] = points[3];
                return;
            }

            this.InnerPoints.AddRange(points);
        }

        #region Static Functions

        public void Edit(Point point)
        {
            // Collapses every point onto one so a drawing can restart from it; a feature without
            // four points is left as it is.
            if (this.InnerPoints.Count == 4)
            {
                InnerPoints[0] = point;
                InnerPoints[1] = point;
                InnerPoints[2] = point;
                InnerPoints[3] = point;
            }
        }

        private static void CalculateYAxisPoints(ref Point yAxisStart, ref Point yAxisEnd,
            Point xAxisStart, Point xAxisEnd, Point adjustYAxisPoint, bool keepYAxisLength)
        {
            Matrix matrix = new Matrix();
            Vector direction = new Vector(1, 0);
            // Rotating about the x-axis midpoint by the angle from xAxisStart − xAxisEnd to (1,0)
            // lays the x-axis horizontal, and the inverse maps the points built in that frame
            // back.
            double angle = CalculateAngel(xAxisEnd, xAxisStart, direction);
            Point xCenter = new Point
            {
                X = (xAxisStart.X + xAxisEnd.X) / 2,
                Y = (xAxisStart.Y + xAxisEnd.Y) / 2
            };
            matrix.RotateAt(angle, xCenter.X, xCenter.Y);
            Matrix invertMatrix = matrix;
            invertMatrix.Invert();

            double distance;

            // Exact equality marks the x-axis-end drag from AdjustPoints, where the half length is
            // kept from the current y-axis or set to half the x-axis length.
            if (adjustYAxisPoint == xAxisEnd)
            {
                if (keepYAxisLength)
                    distance = (yAxisStart - yAxisEnd).Length / 2;
                else
                    distance = (xAxisEnd - xAxisStart).Length / 2;
            }
            else
            {
                // For example, an x-axis from (0,0) to (4,0) and an adjust point (3,5) give
                // distance 5, so the y-axis ends become (2,−5) and (2,5).
                distance = Distance(xAxisStart, xAxisEnd, adjustYAxisPoint);
            }
            Point pt1 = new Point(xCenter.X, xCenter.Y + distance);
            Point pt2 = new Point(xCenter.X, xCenter.Y - distance);

            yAxisStart = invertMatrix.Transform(pt1);
            yAxisEnd = invertMatrix.Transform(pt2);
        }

        private static double CalculateAngel(Point pt1, Point pt2, Vector axis)
        {
            return Vector.AngleBetween(pt2 - pt1, axis);
        }

        private static double Distance(Point pt1, Point pt2, Point pt)
        {
            // A vertical line has no slope, so the horizontal gap is the distance; otherwise the
            // line y = kx + b goes into the formula |kx − y + b| / √(k² + 1).
            if (pt1.X == pt2.X)
                return Math.Abs(pt.X - pt1.X);
            double k = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);
            double b = (pt2.X * pt1.Y - pt1.X * pt2.Y) / (pt2.X - pt1.X);
            return Math.Abs(k * pt.X - pt.Y + b) / Math.Sqrt(k * k + 1);
        }

        private static Rect GetBound(Point xAxisStart, Point xAxisEnd, Point yAxisStart)
        {
            Vector axis = new Vector(0, 1);
            Point center = new Point
            {
                X = (xAxisStart.X + xAxisEnd.X) / 2,
                Y = (xAxisStart.Y + xAxisEnd.Y) / 2
            };
            EllipseGeometry ellipse = new EllipseGeometry
            {
                Center = center
            };
            Vector direction = xAxisEnd - xAxisStart;
            ellipse.RadiusX = direction.Length / 2;
            ellipse.RadiusY = (yAxisStart - center).Length;
            double angle = Vector.AngleBetween(direction, axis);

            // Rotating by 90 minus the angle to (0,1) lays RadiusX along the x-axis, and Bounds
            // gives the rotated shape's axis-aligned box. For example, x-axis (0,0)–(4,0) with y
            // point (2,5) yields a box at (0,−5) of size 4×10.
            ellipse.Transform = new RotateTransform(90 - angle, ellipse.Center.X, ellipse.Center.Y);
            return ellipse.Bounds;
        }

        public void ClearPoints()
        {
            // After clearing, Edit and both AdjustPoints do nothing until SetPoints adds four
            // points again.
            InnerPoints.Clear();
            ActivePointIndex = -1;
        }

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            EllipseFeature feature = obj as EllipseFeature;
            if (feature != null)
                return feature.Serialize(xmlDocument);
            return null;
        }
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                // A null element yields null; otherwise the feature is built with the protected
                // constructor and filled from the element.
                EllipseFeature feature = new EllipseFeature();
                feature.Initailize(xmlElement, null);
                return feature;
            }
            return null;
        }
        #endregion
    }
}
