/*
 * Code-behind for the measure settings window; it loads its XAML and sets its Header element as
 * the window's only caption element.
 */
using System.Windows;

namespace DicomDisplayPlugin.View.DicomDisplayer.Measure.Settings
{
    /// <summary>
    /// MeasureDicomSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeasureDicomSettingWindow
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MeasureDicomSettingWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[]
            {
                Header
            };
        }
    }
}
