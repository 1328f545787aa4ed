/*
 * Treats a trace as hit anywhere inside its filled area, not only near its stroke.
 */
using System.Windows;

namespace DicomDisplayPlugin.View.DicomDisplayer.Shapes
{
    public class MeasureDicomTraceArea : MeasureDicomTraceShape
    {
        public override bool IsContain(Point point)
        {
            return DefiningGeometry != null && DefiningGeometry.FillContains(point);
        }
    }
}
