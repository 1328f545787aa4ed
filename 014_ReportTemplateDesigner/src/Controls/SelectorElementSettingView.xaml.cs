/*
 * Code-behind for the selector element settings panel, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// SelectorElementSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectorElementSettingView : UserControl
    {
        public SelectorElementSettingView()
        {
            InitializeComponent();
        }
    }
}
