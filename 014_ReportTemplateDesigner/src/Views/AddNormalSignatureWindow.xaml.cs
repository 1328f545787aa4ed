/*
 * Initializes the dialog's components and registers Header as the base window's caption element.
 */
using System.Windows;

namespace ReportTemplateDesigner.Views
{
    public partial class AddNormalSignatureWindow : BaseWindow
    {
        public AddNormalSignatureWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
