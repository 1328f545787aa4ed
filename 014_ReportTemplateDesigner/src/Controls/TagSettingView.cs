using System.Windows.Controls;
using System.Windows.Data;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// The data-binding panel: shows the designer page's TagSettingGroupViewModel with its data
    /// template.
    /// </summary>
    public class TagSettingView : ContentControl
    {
        /// <summary>
        /// Binds the content to the page's tag settings.
        /// </summary>
        public TagSettingView()
        {
            SetBinding(ContentProperty, new Binding("DataContext.TagSettingGroupViewModel")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(System.Windows.Window), 1)
            });
        }
    }
}
