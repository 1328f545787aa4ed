// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A table of rows of cells.
    /// </summary>
    public class WTable : Entity, IWTable
    {
        private readonly WTableStyle _style = new WTableStyle();

        /// <summary>
        /// An empty table.
        /// </summary>
        public WTable()
        {
            Rows = new WRowCollection(this);
        }

        /// <summary>
        /// The rows.
        /// </summary>
        public WRowCollection Rows { get; }

        /// <summary>
        /// Borders, paddings, indent, alignment and spacing of the table.
        /// </summary>
        public RowFormat TableFormat { get; } = new RowFormat();

        /// <summary>
        /// The last cell of the last row.
        /// </summary>
        public WTableCell LastCell => Rows.Count == 0 ? null : Rows[Rows.Count - 1].Cells[Rows[Rows.Count - 1].Cells.Count - 1];

        /// <summary>
        /// The first row.
        /// </summary>
        public WTableRow FirstRow => Rows.Count == 0 ? null : Rows[0];

        /// <summary>
        /// Makes the table rows by columns of empty cells, each column an equal share of the
        /// width of what holds the table (a cell, or the section's page less its margins). A cell
        /// left empty gets an empty paragraph when the document is written.
        /// </summary>
        public void ResetCells(int rowsCount, int columnsCount)
        {
            Rows.Clear();
            var width = AvailableWidth() / columnsCount;
            for (var i = 0; i < rowsCount; i++)
            {
                var row = new WTableRow();
                Rows.Add(row);
                for (var j = 0; j < columnsCount; j++)
                {
                    row.Cells.Add(new WTableCell { Width = width });
                }
            }
        }

        /// <summary>
        /// The style whose paragraph format the table's paragraphs take.
        /// </summary>
        public WTableStyle GetStyle()
        {
            return _style;
        }

        /// <summary>
        /// Makes the table sit in line; tables here never float.
        /// </summary>
        public void RemoveAbsPosition()
        {
        }

        /// <summary>
        /// Merges the cells of a row from one column to another.
        /// </summary>
        public void ApplyHorizontalMerge(int rowIndex, int startCellIndex, int endCellIndex)
        {
            for (var j = startCellIndex; j <= endCellIndex; j++)
            {
                Rows[rowIndex].Cells[j].CellFormat.HorizontalMerge = j == startCellIndex ? CellMerge.Start : CellMerge.Continue;
            }
        }

        /// <summary>
        /// Merges the cells of a column from one row to another.
        /// </summary>
        public void ApplyVerticalMerge(int columnIndex, int startRowIndex, int endRowIndex)
        {
            for (var i = startRowIndex; i <= endRowIndex; i++)
            {
                Rows[i].Cells[columnIndex].CellFormat.VerticalMerge = i == startRowIndex ? CellMerge.Start : CellMerge.Continue;
            }
        }

        private float AvailableWidth()
        {
            for (var owner = Owner; owner != null; owner = owner.Owner)
            {
                if (owner is WTableCell cell)
                {
                    return cell.Width;
                }

                if (owner is WSection section)
                {
                    var setup = section.PageSetup;
                    return setup.PageSize.Width - setup.Margins.Left - setup.Margins.Right;
                }
            }

            return new WPageSetup().PageSize.Width - 144;
        }
    }
}
