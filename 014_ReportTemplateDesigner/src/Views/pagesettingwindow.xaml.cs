/*
 * Initializes the page settings dialog and registers Header as its caption element.
 */
using System.Windows;

namespace ReportTemplateDesigner.Views
{
    public partial class PageSettingWindow : BaseWindow
    {
        public PageSettingWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
