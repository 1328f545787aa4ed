/*
 * Code-behind for the date/time settings view; it only loads its XAML layout and has no logic.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// DateTimeElementSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class DateTimeElementSettingView : UserControl
    {
        public DateTimeElementSettingView()
        {
            InitializeComponent();
        }
    }
}
