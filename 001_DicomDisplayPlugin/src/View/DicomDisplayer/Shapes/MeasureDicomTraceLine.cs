/*
 * A trace shape that keeps all base behaviour and is hit only near its stroke.
 */
namespace DicomDisplayPlugin.View.DicomDisplayer.Shapes
{
    public class MeasureDicomTraceLine : MeasureDicomTraceShape
    {
    }
}
