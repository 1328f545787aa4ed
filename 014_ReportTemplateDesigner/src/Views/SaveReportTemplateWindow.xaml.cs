/*
 * Code-behind for a window that loads its XAML and then sets the Header element as its only
 * caption element.
 */
using ReportTemplateDesigner.ViewModel;
using System.Windows;

namespace ReportTemplateDesigner.Views
{
    public partial class SaveReportTemplateWindow
    {
        public SaveReportTemplateWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
