using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    /// <summary>
    /// Geometry and style of one measurement or annotation. Clone gives a copy that undo steps can
    /// keep apart from the live item.
    /// </summary>
    public interface IDicomItemFeature : IDisposable
    {
        string Id { get; }
        /// <summary>
        /// 功能特征的粗细
        /// </summary>
        double StrokeThickness { get; set; }
        /// <summary>
        /// 圆弧、线、平行线、角度等测量项的颜色
        /// </summary>
        string BorderStroke { get; set; }
        /// <summary>
        /// 设定实线虚线
        /// </summary>
        List<double> StrokeDashArray { get; set; }
        /// <summary>
        /// 起点
        /// 有可能是中心、标准件的中心、标准件的一个头
        /// </summary>
        MeasureDicomPoint StartPoint { get; set; }

        /// <summary>
        /// 终点
        /// 有可能是直径上的一个点
        /// 有可能是二层中的一个点
        /// </summary>
        MeasureDicomPoint EndPoint { get; set; }

        /// <summary>
        /// 内部点
        /// </summary>
        ObservableCollection<MeasureDicomPoint> InnerPoints { get; set; }

        /// <summary>
        /// The copy should not share InnerPoints with the source, or an undo would be changed by
        /// later edits.
        /// </summary>
        IDicomItemFeature Clone();
    }
}
