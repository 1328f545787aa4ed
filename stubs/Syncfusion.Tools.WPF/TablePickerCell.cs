// Stand-in for the cell type of Syncfusion's TablePickerUI (WPF tools).
namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// A picked cell, zero-based.
    /// </summary>
    public class TablePickerCell
    {
        /// <summary>
        /// Creates the cell.
        /// </summary>
        public TablePickerCell(int row, int column)
        {
            Row = row;
            Column = column;
        }

        /// <summary>
        /// Zero-based row.
        /// </summary>
        public int Row { get; }

        /// <summary>
        /// Zero-based column.
        /// </summary>
        public int Column { get; }
    }
}
