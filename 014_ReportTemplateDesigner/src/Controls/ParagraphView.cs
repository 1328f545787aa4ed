using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ReportTemplateDesigner.Extensions;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// A paragraph: its elements in a wrapping row, each shown with the template for its kind.
    /// </summary>
    public class ParagraphView : ItemsControl
    {
        /// <summary>
        /// Lays the elements out and binds them to the paragraph's Elements.
        /// </summary>
        public ParagraphView()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            ItemTemplateSelector = (DataTemplateSelector)new ElementDataTemplateSelectorExtension().ProvideValue(null);
            SetBinding(ItemsSourceProperty, new Binding("Elements"));
        }
    }
}
