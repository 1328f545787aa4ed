/*
 * Carries one mouse action and its image point to tool items. The point may be null, which
 * DicomMeasureManager checks before moving the auxiliary item.
 */
namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    public class MouseActionArgs
    {
        public MouseActionEnum MouseActionEnum { get; }
        public MeasureDicomPoint MeasureDicomPoint { get; }

        public MouseActionArgs(MouseActionEnum mouseActionEnum, MeasureDicomPoint measureDicomPoint)
        {
            MouseActionEnum = mouseActionEnum;
            MeasureDicomPoint = measureDicomPoint;
        }
    }
}
