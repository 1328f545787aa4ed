using System.Windows;

namespace DicomDisplayPlugin.View.DicomDisplayer.Shapes
{
    /// <summary>
    /// Provides a consistent set of callipers for various purposes.
    /// </summary>
    public static class Callipers
    {
        /// <summary>
        /// The X cross calliper.
        /// </summary>
        public static readonly ICalliper XCross = new CalliperXCross();
    }

    /// <summary>
    /// Draws an X-shaped cross calliper.
    /// </summary>
    public class CalliperXCross : ICalliper
    {
        /// <summary>
        /// Returns a geometry instance that renders a 
        /// calliper for a specified location.
        /// </summary>
        public System.Windows.Media.Geometry GetCalliper(Point point, int size)
        {
            // Integer division: a size of 9 gives arms of 4, so odd sizes lose one unit.
            int calsize = size / 2;

            System.Windows.Media.PathGeometry geometry = new System.Windows.Media.PathGeometry();
            // Two diagonals through the point, each 2*calsize on a side. A size of 10 spans point
            // ±5.
            geometry.AddGeometry(new System.Windows.Media.LineGeometry(
                new Point(point.X - calsize, point.Y - calsize),
                new Point(point.X + calsize, point.Y + calsize)));
            geometry.AddGeometry(new System.Windows.Media.LineGeometry(
                new Point(point.X + calsize, point.Y - calsize),
                new Point(point.X - calsize, point.Y + calsize)));
            return geometry;
        }
    }
}
