// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A table of rows of cells.
    /// </summary>
    public interface IWTable : IEntity
    {
        /// <summary>
        /// The rows.
        /// </summary>
        WRowCollection Rows { get; }

        /// <summary>
        /// Borders, paddings, indent, alignment and spacing of the table.
        /// </summary>
        RowFormat TableFormat { get; }

        /// <summary>
        /// The last cell of the last row.
        /// </summary>
        WTableCell LastCell { get; }

        /// <summary>
        /// The first row.
        /// </summary>
        WTableRow FirstRow { get; }

        /// <summary>
        /// Makes the table rows by columns of empty cells sharing the room the table has.
        /// </summary>
        void ResetCells(int rowsCount, int columnsCount);

        /// <summary>
        /// The style whose paragraph format the table's paragraphs take.
        /// </summary>
        WTableStyle GetStyle();

        /// <summary>
        /// Makes the table sit in line rather than float.
        /// </summary>
        void RemoveAbsPosition();

        /// <summary>
        /// Merges the cells of a row from one column to another.
        /// </summary>
        void ApplyHorizontalMerge(int rowIndex, int startCellIndex, int endCellIndex);

        /// <summary>
        /// Merges the cells of a column from one row to another.
        /// </summary>
        void ApplyVerticalMerge(int columnIndex, int startRowIndex, int endRowIndex);
    }
}
