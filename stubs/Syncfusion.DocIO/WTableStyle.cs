// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// The style of a table: the paragraph format its paragraphs take.
    /// </summary>
    public class WTableStyle
    {
        /// <summary>
        /// Keep rules the table's paragraphs take.
        /// </summary>
        public WParagraphFormat ParagraphFormat { get; } = new WParagraphFormat();
    }
}
