/*
 * Initializes the dialog and registers Header as the base window's caption element.
 */
using System.Windows;

namespace ReportTemplateDesigner.Views
{
    public partial class AddFooterWindow : BaseWindow
    {
        public AddFooterWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
