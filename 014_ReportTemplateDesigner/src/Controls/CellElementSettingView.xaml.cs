/*
 * Code-behind for the cell settings view; it only loads its XAML layout and has no logic.
 */
using System.Windows.Controls;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// CellElementSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class CellElementSettingView : UserControl
    {
        public CellElementSettingView()
        {
            InitializeComponent();
        }
    }
}
