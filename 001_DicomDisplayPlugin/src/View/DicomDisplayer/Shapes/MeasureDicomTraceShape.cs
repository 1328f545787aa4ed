/*
 * Draws a freehand trace as one path through all Points, closed back to the start while IsClosed
 * is true. Callipers appear only at the first and last point. IsClosed arrives through a one-way
 * binding that is added after the base bindings and removed along with them. Each geometry update
 * builds a fresh PathGeometry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DicomDisplayPlugin.View.DicomDisplayer.Shapes
{
    public abstract class MeasureDicomTraceShape : MeasureShapeBase
    {
        /// <summary>
        /// The default is true, so a trace is closed unless the view model supplies false.
        /// </summary>
        public static readonly DependencyProperty IsClosedProperty = DependencyProperty.Register(
            nameof(IsClosed), typeof(bool), typeof(MeasureDicomTraceShape),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool IsClosed
        {
            get => (bool)GetValue(IsClosedProperty);
            set => SetValue(IsClosedProperty, value);
        }

        public PathGeometry PathGeometry { get; private set; }
        protected override Geometry DefiningGeometry => PathGeometry;

        protected MeasureDicomTraceShape()
        {
            PathGeometry = new PathGeometry();
        }

        protected override void ClearViewModelBinding()
        {
            base.ClearViewModelBinding();
            BindingOperations.ClearBinding(this, IsClosedProperty);
        }

        protected override void SetViewModelBinding()
        {
            base.SetViewModelBinding();
            var binding = new Binding(nameof(IsClosed))
            {
                Mode = BindingMode.OneWay,
                Source = DataContext
            };
            SetBinding(IsClosedProperty, binding);
        }

        protected override void OnUpdateGeometry()
        {
            base.OnUpdateGeometry();
            double length = 0;
            // With no points, CreateLine returns null, and an empty PathGeometry is used instead
            // so DefiningGeometry is not null after an update.
            PathGeometry = CreateLine(Points, IsClosed, out length) ?? new PathGeometry();
        }

        protected override List<Geometry> OnUpdateCalliperGeometry()
        {
            List<Geometry> geometries = new List<Geometry>();
            // A single point yields two identical callipers at the same spot.
            if (Points != null && Points.Count > 0)
            {
                geometries.Add(Calliper.GetCalliper(Points.First(), CalliperSize));
                geometries.Add(Calliper.GetCalliper(Points.Last(), CalliperSize));
            }
            return geometries;
        }

        /// <summary>
        /// Returns null for null or empty input. The figure starts at the first point and the
        /// segment repeats it, so the first segment has zero length. The length sums consecutive
        /// distances and adds the closing edge only when closed with more than two points. Example:
        /// (0,0),(3,0),(3,4) gives 7 when open and 7 + 5 = 12 when closed.
        /// </summary>
        private static PathGeometry CreateLine(PointCollection pts, bool isClosed, out double length)
        {
            length = 0;
            if (pts == null || pts.Count < 1)
            {
                return null;
            }

            PolyLineSegment lineSegment = new PolyLineSegment();
            // IsFilled gives the figure an interior, which MeasureDicomTraceArea tests with
            // FillContains.
            var line = new PathFigure
            {
                IsClosed = isClosed,
                IsFilled = true,
                StartPoint = pts[0]
            };
            lineSegment.Points = pts;
            line.Segments.Add(lineSegment);
            var lineGeometry1 = new PathGeometry();
            lineGeometry1.Figures.Add(line);

            for (int i = 1; i < pts.Count; i++)
            {
                length += (pts[i] - pts[i - 1]).Length;
            }

            if (isClosed && pts.Count > 2)
            {
                length += (pts[pts.Count - 1] - pts[0]).Length;
            }

            return lineGeometry1;
        }
    }
}
