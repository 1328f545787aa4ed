/*
 * One measuring tool. Execute takes a mouse action and returns a bool, Status holds its
 * MeasureDrawingStatus, Feature holds the drawn feature, and DrawingStatusChanged carries a status
 * value.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    public interface IDicomToolItem
    {
        event EventHandler<MeasureDrawingStatus> DrawingStatusChanged;

        /// <summary>
        /// 记录当前的测量进度
        /// </summary>
        MeasureDrawingStatus Status { get; set; }
        /// <summary>
        /// 记录当前item的功能特征
        /// </summary>
        IDicomItemFeature Feature { get; set; }

        /// <summary>
        /// 执行当前操作
        /// </summary>
        /// <returns></returns>
        bool Execute(MouseActionArgs args);
    }
}
