// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// Alignment, spacing, indent and keep rules of a paragraph, in points.
    /// </summary>
    public class WParagraphFormat
    {
        /// <summary>
        /// Alignment.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Space before.
        /// </summary>
        public float BeforeSpacing { get; set; }

        /// <summary>
        /// Space after.
        /// </summary>
        public float AfterSpacing { get; set; }

        /// <summary>
        /// Left indent.
        /// </summary>
        public float LeftIndent { get; set; }

        /// <summary>
        /// Keep with the next paragraph.
        /// </summary>
        public bool KeepFollow { get; set; }

        /// <summary>
        /// Keep the lines together.
        /// </summary>
        public bool Keep { get; set; }
    }
}
