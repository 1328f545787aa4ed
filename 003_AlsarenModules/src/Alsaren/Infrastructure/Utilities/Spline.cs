using System;
using System.Collections.Generic;
using System.Windows;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// Cardinal splines through a list of points, sampled as a polyline.
    /// </summary>
    public static class Spline
    {
        /// <summary>
        /// The points of a cardinal spline through <paramref name="points"/>, after the first one.
        /// Segment i uses <paramref name="tensions"/>[i] when given, else <paramref name="tension"/>
        /// (0 gives straight lines); each segment is cut into pieces no longer than about
        /// <paramref name="tolerance"/>. <paramref name="length"/> gets the polyline's length.
        /// <paramref name="isClosed"/> joins the last point back to the first;
        /// <paramref name="skipFirst"/> leaves the first point out of the result.
        /// </summary>
        public static Point[] Create(IReadableList<Point> points, double tension, IReadableList<double> tensions, bool isClosed, double tolerance, bool skipFirst, ref double length, Point[] destination)
        {
            var result = new List<Point>();
            length = 0;
            var count = points == null ? 0 : points.Count;
            if (count == 0)
            {
                return result.ToArray();
            }
            if (!skipFirst)
            {
                result.Add(points[0]);
            }
            var segments = isClosed ? count : count - 1;
            Func<int, Point> at = i => points[isClosed ? (i % count + count) % count : Math.Max(0, Math.Min(count - 1, i))];
            var previous = points[0];
            for (var s = 0; s < segments; s++)
            {
                Point p0 = at(s - 1), p1 = at(s), p2 = at(s + 1), p3 = at(s + 2);
                var t = tensions != null && s < tensions.Count ? tensions[s] : tension;
                var chord = (p2 - p1).Length;
                var steps = Math.Max(1, (int)Math.Ceiling(chord / Math.Max(tolerance, 0.01)));
                for (var k = 1; k <= steps; k++)
                {
                    var u = (double)k / steps;
                    var point = Hermite(p1, p2, (p2 - p0) * t, (p3 - p1) * t, u);
                    length += (point - previous).Length;
                    previous = point;
                    result.Add(point);
                }
            }
            return result.ToArray();
        }

        private static Point Hermite(Point p1, Point p2, Vector m1, Vector m2, double u)
        {
            double u2 = u * u, u3 = u2 * u;
            double h1 = 2 * u3 - 3 * u2 + 1, h2 = -2 * u3 + 3 * u2, h3 = u3 - 2 * u2 + u, h4 = u3 - u2;
            return new Point(h1 * p1.X + h2 * p2.X + h3 * m1.X + h4 * m2.X, h1 * p1.Y + h2 * p2.Y + h3 * m1.Y + h4 * m2.Y);
        }
    }
}
