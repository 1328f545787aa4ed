using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// A dialog's title bar: shows the window's title and serves as its drag area.
    /// </summary>
    public class WindowHeader : ContentControl
    {
        /// <summary>
        /// Binds the content to the title of the window holding the header.
        /// </summary>
        public WindowHeader()
        {
            Padding = new Thickness(8, 4, 8, 4);
            SetBinding(ContentProperty, new Binding("Title")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Window), 1)
            });
        }
    }
}
