/*
 * Draws a two-point measurement line as a plain LineGeometry with lime-green callipers.
 * Annotation, callipers and view-model binding come from the base class.
 */
using System.Windows;
using System.Windows.Media;

namespace DicomDisplayPlugin.View.DicomDisplayer.Shapes
{
    public sealed class MeasureDicomStandardLine : MeasureShapeBase
    {
        private LineGeometry LineGeometry { get; set; }

        protected override Geometry DefiningGeometry
        {
            get { return LineGeometry; }
        }

        public MeasureDicomStandardLine()
        {
            CalliperPen = new Pen(Brushes.LimeGreen, 1);
            LineGeometry = new LineGeometry();
        }

        protected override void OnUpdateGeometry()
        {
            base.OnUpdateGeometry();
            // Only exactly two points define the line. With any other count, both ends move to the
            // same extreme point so stale endpoints are not kept.
            if (Points != null && Points.Count == 2)
            {
                LineGeometry.StartPoint = Points[0];
                LineGeometry.EndPoint = Points[1];
            }
            else
            {
                LineGeometry.StartPoint = new Point(double.MinValue, double.MinValue);
                LineGeometry.EndPoint = new Point(double.MinValue, double.MinValue);
            }
        }
    }
}
