// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// Borders, vertical alignment, background and merge state of a cell.
    /// </summary>
    public class CellFormat
    {
        /// <summary>
        /// Borders; Cleared sides take the table's.
        /// </summary>
        public Borders Borders { get; } = new Borders(BorderStyle.Cleared);

        /// <summary>
        /// Vertical alignment of the content.
        /// </summary>
        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>
        /// Background; Empty or transparent for none.
        /// </summary>
        public Color BackColor { get; set; }

        /// <summary>
        /// Place in a horizontally merged area.
        /// </summary>
        public CellMerge HorizontalMerge { get; set; }

        /// <summary>
        /// Place in a vertically merged area.
        /// </summary>
        public CellMerge VerticalMerge { get; set; }
    }
}
