/*
 * Nine screen positions forming a 3x3 grid, ordered row by row, so TopLeft is 0 and BottomRight is
 * 8.
 */
namespace DicomDisplayPlugin.Managers.DicomMeasure.Common
{
    /// <summary>
    /// 最近一次测量结果显示位置
    /// </summary>
    public enum AnnotationLocationEnum
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight

    }
}
