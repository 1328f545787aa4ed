/*
 * Progress of one drawing, used by IDicomToolItem.Status and DrawingStatusChanged.
 */
namespace DicomDisplayPlugin.Managers.DicomMeasure.Common
{
    /// <summary>
    /// 当前绘制的状态
    /// </summary>
    public enum MeasureDrawingStatus
    {
        Finished,
        Waiting,
        Running
    }
}
