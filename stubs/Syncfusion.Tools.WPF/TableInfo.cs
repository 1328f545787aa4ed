// Stand-in for Syncfusion's TableInfo (WPF tools): the cell a TablePickerUI picked.
namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// A picked cell, zero-based.
    /// </summary>
    public class TableInfo
    {
        /// <summary>
        /// Creates the cell.
        /// </summary>
        public TableInfo(int row, int column)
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
