/*
 * Initializes the table dialog and registers Header as the base window's caption element.
 */
using System.Windows;

namespace ReportTemplateDesigner.Views
{
    public partial class InsertTableWindow : BaseWindow
    {
        public InsertTableWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
