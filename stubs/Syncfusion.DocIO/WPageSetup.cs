// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// Page size, margins, header and footer distances and page numbering of a section, in points.
    /// </summary>
    public class WPageSetup
    {
        /// <summary>
        /// Page size; A4 by default.
        /// </summary>
        public SizeF PageSize { get; set; } = new SizeF(595.3f, 841.9f);

        /// <summary>
        /// Page margins; 72 points by default.
        /// </summary>
        public MarginsF Margins { get; set; } = new MarginsF(72, 72, 72, 72);

        /// <summary>
        /// Distance of the header from the top edge.
        /// </summary>
        public float HeaderDistance { get; set; } = 36;

        /// <summary>
        /// Distance of the footer from the bottom edge.
        /// </summary>
        public float FooterDistance { get; set; } = 36;

        /// <summary>
        /// Whether page numbers start again in this section.
        /// </summary>
        public bool RestartPageNumbering { get; set; }

        /// <summary>
        /// The number they start at.
        /// </summary>
        public int PageStartingNumber { get; set; } = 1;

        /// <summary>
        /// Number format of page numbers.
        /// </summary>
        public PageNumberStyle PageNumberStyle { get; set; }
    }
}
