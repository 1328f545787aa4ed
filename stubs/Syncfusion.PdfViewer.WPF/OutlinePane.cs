// Stand-in for Syncfusion's PDF viewer outline pane: an empty pane the viewer's template holds
// as PART_OutlinePane.
using System.Windows.Controls;

namespace Syncfusion.Windows.PdfViewer
{
    /// <summary>
    /// The viewer's outline (bookmarks) pane.
    /// </summary>
    public class OutlinePane : Control
    {
    }
}
