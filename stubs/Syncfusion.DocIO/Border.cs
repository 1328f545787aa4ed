// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// One border: style, width in points and colour.
    /// </summary>
    public class Border
    {
        /// <summary>
        /// Style.
        /// </summary>
        public BorderStyle BorderType { get; set; }

        /// <summary>
        /// Width in points.
        /// </summary>
        public float LineWidth { get; set; } = 0.5f;

        /// <summary>
        /// Colour; Empty is automatic.
        /// </summary>
        public Color Color { get; set; }
    }
}
