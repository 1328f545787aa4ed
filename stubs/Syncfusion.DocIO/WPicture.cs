// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using Syncfusion.DocIO;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A picture in a paragraph, written in line with the text.
    /// </summary>
    public class WPicture : Entity, IWPicture
    {
        /// <summary>
        /// The encoded image.
        /// </summary>
        public byte[] ImageBytes { get; internal set; }

        /// <summary>
        /// Width in points.
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// Height in points.
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// Horizontal alignment when floating; kept, the picture is written in line.
        /// </summary>
        public ShapeHorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Vertical alignment when floating; kept, the picture is written in line.
        /// </summary>
        public ShapeVerticalAlignment VerticalAlignment { get; set; }
    }
}
