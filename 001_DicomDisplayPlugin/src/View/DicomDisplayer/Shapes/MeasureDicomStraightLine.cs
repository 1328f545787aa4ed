/*
 * Draws a dotted two-point measurement line. Its calliper marks shrink to half size when the two
 * points are closer than MicrospurThreshold. The geometry follows the same two-point rule as the
 * standard line. Changing the threshold recomputes the callipers and redraws the shape.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DicomDisplayPlugin.View.DicomDisplayer.Shapes
{
    public sealed class MeasureDicomStraightLine : MeasureShapeBase
    {
        private LineGeometry LineGeometry { get; }

        /// <summary>
        /// The default is 20.0, in the same units as Points. Changing it rebuilds the calliper list
        /// at once rather than waiting for the next point update.
        /// </summary>
        public static readonly DependencyProperty MicrospurThresholdProperty = DependencyProperty.Register(
            nameof(MicrospurThreshold), typeof(double), typeof(MeasureDicomStraightLine),
            new FrameworkPropertyMetadata(20.0, OnMicrospurThresholdPropertyChanged));

        protected override Geometry DefiningGeometry
        {
            get { return LineGeometry; }
        }

        public double MicrospurThreshold
        {
            get => (double)GetValue(MicrospurThresholdProperty);
            set => SetValue(MicrospurThresholdProperty, value);
        }

        public MeasureDicomStraightLine()
        {
            // A dash of 1 on and 7 off gives the dotted look. A later StrokeDashList change from
            // the view model replaces this array.
            StrokeDashArray =
                new DoubleCollection(new List<double>
                {
                    1.0d,
                    7.0d
                });

            LineGeometry = new LineGeometry();
        }

        protected override void OnUpdateGeometry()
        {
            base.OnUpdateGeometry();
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

        protected override List<Geometry> OnUpdateCalliperGeometry()
        {
            // Example: CalliperSize 10, threshold 20 and points 12 apart give an offset of 10 / 2
            // = 5. Integer division makes size 11 also give 5. A zero length, or one at or above
            // the threshold, keeps the full size.
            int offset = CalliperSize;
            if (Points != null && Points.Count == 2)
            {
                double length = (Points[0] - Points[1]).Length;
                if (length > 0 && length < MicrospurThreshold)
                {
                    offset = CalliperSize / 2;
                }
            }
            List<Geometry> list = new List<Geometry>();
            if (Points != null && Points.Count > 0)
            {
                foreach (Point p in Points)
                {
                    list.Add(Calliper.GetCalliper(p, offset));
                }
            }
            return list;
        }

        private static void OnMicrospurThresholdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeasureDicomStraightLine measureDicomStraightLine = d as MeasureDicomStraightLine;
            if (measureDicomStraightLine != null) {
                measureDicomStraightLine.UpdateCalliper();
                measureDicomStraightLine.InvalidateVisual();
            }
        }
    }
}
