// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// Borders, cell paddings, indent, alignment, spacing and page breaking of a table, in points.
    /// </summary>
    public class RowFormat
    {
        /// <summary>
        /// Borders of the table and between its cells.
        /// </summary>
        public Borders Borders { get; } = new Borders(BorderStyle.Single);

        /// <summary>
        /// Space inside each cell.
        /// </summary>
        public Paddings Paddings { get; } = new Paddings();

        /// <summary>
        /// Indent from the left.
        /// </summary>
        public float LeftIndent { get; set; }

        /// <summary>
        /// Alignment of the table.
        /// </summary>
        public RowAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Whether rows may break across pages.
        /// </summary>
        public bool IsBreakAcrossPages { get; set; } = true;

        /// <summary>
        /// Space between cells.
        /// </summary>
        public float CellSpacing { get; set; }
    }
}
