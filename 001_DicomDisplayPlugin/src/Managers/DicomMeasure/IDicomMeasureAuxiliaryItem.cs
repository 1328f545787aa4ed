/*
 * Describes the cursor helper used while measuring. It exposes the helper's size both as a
 * DicomAuxiliarySize choice and as an int, its icon type, the mouse location, its get-only
 * DicomAuxiliaryType, and the region under the current point.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    public interface IDicomMeasureAuxiliaryItem
    {
        #region 属性

        /// <summary>
        /// 光标的大小
        /// </summary>
        int CursorSize { get; }
        /// <summary>
        /// 光标自定义的大小
        /// </summary>
        DicomAuxiliarySize CursorSizeType { get; set; }
        /// <summary>
        /// 光标的类型
        /// </summary>
        DicomCursorTypeEnum CursorType { get; set; }
        /// <summary>
        /// 鼠标位置
        /// </summary>
        MeasureDicomPoint MouseLocation { get; set; }

        /// <summary>
        /// 辅助件的类型
        /// </summary>
        DicomAuxiliaryType AuxiliaryType { get; }

        /// <summary>
        /// 获取当前坐标所在的区域(右键测量时获取)
        /// </summary>
        MeasureDicomRect CurrentVisualAreaRegion { get; }

        #endregion 属性

        #region 事件
        /// <summary>
        /// ValueChanged carries no data, while MeasureDicomPointChanged carries a MeasureDicomPoint
        /// to handlers.
        /// </summary>
        event EventHandler ValueChanged;
        event EventHandler<MeasureDicomPoint> MeasureDicomPointChanged;
        #endregion 事件




    }
}
