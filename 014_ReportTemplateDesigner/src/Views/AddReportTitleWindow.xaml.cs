/*
 * Code-behind for the add-report-title dialog; its constructor builds the XAML and registers
 * Header as its only caption element.
 */
using System.Windows;

namespace ReportTemplateDesigner.Views
{
    /// <summary>
    /// AddReportTitleWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddReportTitleWindow
    {
        public AddReportTitleWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[]
            {
                Header
            };
        }
    }
}
