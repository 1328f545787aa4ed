/*
 * Base for multi-point tools. It adds whether the shape is closed and the maximum point count,
 * both settable only by subclasses.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Features;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems
{
    public abstract class DicomPolylineToolItem : DicomMeasureToolItem
    {
        public bool IsClosed { get; protected set; }
        /// <summary>
        /// 最多点数
        /// </summary>
        public int MaxPointsCount { get; protected set; }
    }
}
