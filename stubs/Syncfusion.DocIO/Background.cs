// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// The page background of a document.
    /// </summary>
    public class Background
    {
        /// <summary>
        /// How it is filled.
        /// </summary>
        public BackgroundType Type { get; set; }

        /// <summary>
        /// Its colour.
        /// </summary>
        public Color Color { get; set; }
    }
}
