/*
 * Code-behind for the space element settings panel, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// SpaceElementSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SpaceElementSettingView : UserControl
    {
        public SpaceElementSettingView()
        {
            InitializeComponent();
        }
    }
}
