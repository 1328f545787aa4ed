/*
 * Code-behind for a window whose constructor only runs its XAML initialization.
 */
using ReportTemplateDesigner.ViewModel;

namespace ReportTemplateDesigner.Views
{
    public partial class SaveClosingReportTemplateWindow
    {
        public SaveClosingReportTemplateWindow()
        {
            InitializeComponent();
        }
    }
}
