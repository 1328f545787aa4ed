/*
 * Code-behind for the image settings view; it only loads its XAML layout and has no logic.
 */
using System.Windows.Controls;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// ImageElementSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageElementSettingView : UserControl
    {
        public ImageElementSettingView()
        {
            InitializeComponent();
        }
    }
}
