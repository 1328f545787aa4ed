// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A cell of a row: a body with its width in points and its format.
    /// </summary>
    public class WTableCell : WTextBody
    {
        /// <summary>
        /// Width.
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// Borders, alignment, colour and merge state.
        /// </summary>
        public CellFormat CellFormat { get; } = new CellFormat();
    }
}
