using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    /// <summary>
    /// Read-only measure settings. Raises SettingValueChanged when they change, for example the
    /// delay or the standard line.
    /// </summary>
    public interface IMeasurDicomSettings
    {
        /// <summary>
        /// 测量线设置发生的属性改变，delay，standardline
        /// </summary>
        event EventHandler SettingValueChanged;
        /// <summary>
        /// 自动贴合
        /// </summary>
        bool IsAutoSnap { get; }
        /// <summary>
        /// 自动贴合的阈值
        /// </summary>
        double AutoSnapThreshold { get; }
        /// <summary>
        /// 是否显示简单测量image显示的文字
        /// </summary>
        bool ShowBriefAnnotation { get; }
        /// <summary>
        /// 光标的类型
        /// </summary>
        DicomCursorTypeEnum CursorType { get; }
        /// <summary>
        /// 形状光标样式的大小
        /// </summary>
        DicomAuxiliarySize ShapeCursorSize { get; }
        /// <summary>
        /// 显示在图像上的测量结果
        /// </summary>
        bool ShowResultWindow { get; }
        /// <summary>
        ///最近一次测量结果显示在屏幕的位置
        /// </summary>
        AnnotationLocationEnum ShowResultLocation { get; }
        /// <summary>
        /// 结果文字的大小
        /// </summary>
        int ShowResultFontSize { get; }
        /// <summary>
        /// 标注字体的大小
        /// </summary>
        int AnnotationFontSize { get; }
        /// <summary>
        /// 控制测量界面线条的显示
        /// 是否开启虚线参考线
        /// </summary>
        bool ShowCursorLine { get; }
        /// <summary>
        /// 控制线条在切换页面的时候是否在其他页面中显示
        /// true:线条在切换页面切换回去后还在之前的位置
        /// false:切换页面回来后线条会消失
        /// </summary>
        bool HoldMeasureLine { get; }

        /// <summary>
        /// 控制标准线的显示与否
        /// </summary>
        bool ShowStandardLine { get; }

        /// <summary>
        /// Rereads the settings from storage.
        /// </summary>
        void RefreshSettings();
    }
}
