/*
 * Code-behind for a settings user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// LineElementSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class LineElementSettingView :UserControl
    {
        public LineElementSettingView()
        {
            InitializeComponent();
        }
    }
}
