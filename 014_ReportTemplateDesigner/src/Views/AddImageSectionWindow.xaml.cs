/*
 * Code-behind for the add-image-section dialog; its constructor builds the XAML content and puts
 * Header into CaptionElements as the only caption element.
 */
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;

namespace ReportTemplateDesigner.Views
{
    /// <summary>
    /// 添加图片区域Window
    /// </summary>
    public partial class AddImageSectionWindow
    {
        public AddImageSectionWindow()
        {
            InitializeComponent();
            CaptionElements = new System.Windows.FrameworkElement[]
            {
                Header
            };
        }
    }
}
