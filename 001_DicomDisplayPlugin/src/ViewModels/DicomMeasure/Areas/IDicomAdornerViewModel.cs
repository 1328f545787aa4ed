using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Areas
{
    /// <summary>
    /// 用来提供Adorner使用，不完全是ViewModel
    /// 直接定义在ViewModel中了
    /// </summary>
    public interface IDicomAdornerViewModel
    {
        /// <summary>
        /// Matches the Id of the shown feature.
        /// </summary>
        string Id { get; }
        /// <summary>
        /// 获得功能特征
        /// </summary>
        IDicomItemFeature DicomFeature { get; }
        /// <summary>
        /// 当前item是否处于激活的状态
        /// </summary>
        bool IsActive { get; set; }
        /// <summary>
        /// 设定该区域的annotation
        /// </summary>
        string Annotation { get; set; }
        /// <summary>
        /// 获取或设定用来动态构造Adorner的region
        /// </summary>
        MeasureDicomRect AdornerRegion { get; set; }
        /// <summary>
        /// Listed here as its own method, not through IDisposable.
        /// </summary>
        void Dispose();
    }
}
