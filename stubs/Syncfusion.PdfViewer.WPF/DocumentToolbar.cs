// Stand-in for Syncfusion's PDF viewer toolbar: an empty bar the viewer's template holds as
// PART_Toolbar (it has none of the real toolbar's buttons).
using System.Windows.Controls;

namespace Syncfusion.Windows.PdfViewer
{
    /// <summary>
    /// The viewer's toolbar.
    /// </summary>
    public class DocumentToolbar : Control
    {
    }
}
