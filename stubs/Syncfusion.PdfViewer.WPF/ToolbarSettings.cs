// Stand-in for Syncfusion's PDF viewer toolbar settings.
namespace Syncfusion.Windows.PdfViewer
{
    /// <summary>
    /// What the viewer's toolbar offers.
    /// </summary>
    public class ToolbarSettings
    {
        /// <summary>
        /// Whether annotation tools are shown (the stand-in has none).
        /// </summary>
        public bool ShowAnnotationTools { get; set; } = true;
    }
}
