using System.Windows.Controls;
using System.Windows.Data;
using ReportTemplateDesigner.Extensions;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// The data-binding panel: shows the tag settings the designer page selected for the current
    /// element (general tags or measurements), each with its template.
    /// </summary>
    public class TagSettingView : ContentControl
    {
        /// <summary>
        /// Binds the content to the page's selected tag settings.
        /// </summary>
        public TagSettingView()
        {
            ContentTemplateSelector = (DataTemplateSelector)new ElementSettingContentTemplateSelectorExtension().ProvideValue(null);
            SetBinding(ContentProperty, new Binding("DataContext.TagSettingGroupViewModel.SelectedTagSettingViewModel")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(System.Windows.Window), 1)
            });
        }
    }
}
