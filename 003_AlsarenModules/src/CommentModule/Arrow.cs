/*
 * Builds a small frozen, closed arrow outline as WPF geometry, turned in quarter turns by the
 * numeric value of the orientation given to the constructor. DrawArrow traces the shape, and
 * CreatArrowGeometry adds the rotation and wraps the result in a group.
 */
using System.Windows;
using System.Windows.Media;

namespace Alsaren.Modules.CommentModule
{
    public class Arrow
    {
        public ArrowOrientation ArrowOrientation { get; private set; }

        public Geometry Geometry { get; private set; }

        public Arrow(ArrowOrientation orientation)
        {
            Geometry = CreatArrowGeometry((int)orientation);
            ArrowOrientation = orientation;
        }

        private GeometryGroup CreatArrowGeometry(int angle = 0)
        {
            var geometryGroup = new GeometryGroup();

            var rotateTransform = new RotateTransform();
            // Each orientation step is a quarter turn, e.g. a value of 2 gives 180 degrees. No
            // CenterX or CenterY is set, so the turn is about the origin.
            rotateTransform.Angle = angle * 90;

            var sg = new StreamGeometry();
            sg.Transform = rotateTransform;
            sg.FillRule = FillRule.EvenOdd;
            using (StreamGeometryContext ctx = sg.Open())
                DrawArrow(ctx);
            // Freezing makes the geometry unmodifiable, which lets WPF share it across threads.
            sg.Freeze();
            geometryGroup.Children.Add(sg);
            return geometryGroup;
        }

        private void DrawArrow(StreamGeometryContext context)
        {
            var arrX = 100d;
            var arrY = 100d;
            var arrLen = 8d;
            var arrWidth = 3d;
            var lineWdith = 1d;
            var lineLen = 6d;
            // These points make a down-pointing arrow: a shaft 1 wide from y 100 to 106, a head
            // from x 99 to 102 at y 106, and the tip at (100.5, 108). BeginFigure closes the
            // seven-point figure back to p.
            var p = new Point(arrX, arrY);
            var p2 = new Point(arrX, arrY + lineLen);
            var p3 = new Point(arrX - (arrWidth - lineWdith) / 2, arrY + lineLen);
            var p4 = new Point(arrX + lineWdith / 2, arrY + arrLen);
            var p5 = new Point(arrX + lineWdith + (arrWidth - lineWdith) / 2, arrY + lineLen);
            var p6 = new Point(arrX + lineWdith, arrY + lineLen);
            var p7 = new Point(arrX + lineWdith, arrY);
            context.BeginFigure(p, true, true);
            context.LineTo(p2, true, true);
            context.LineTo(p3, true, true);
            context.LineTo(p4, true, true);
            context.LineTo(p5, true, true);
            context.LineTo(p6, true, true);
            context.LineTo(p7, true, true);
        }
    }
}
