/*
 * Code-behind for the option settings window; it loads its XAML and sets Header as its only
 * caption element.
 */
using System.Windows;

namespace DicomDisplayPlugin.View.DicomDisplayer.Measure.Settings
{
    /// <summary>
    /// OptionSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OptionSettingWindow
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public OptionSettingWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
