using System.Linq;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// The table and document edits the template designer makes.
    /// </summary>
    public static class ReportTemplateDesignExtensions
    {
        /// <summary>
        /// Replaces the grid's cells with rows x columns empty cells and matching definitions.
        /// </summary>
        public static void SetCells(this RTGrid grid, int rows, int columns)
        {
            grid.Cells.Clear();
            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();
            for (var i = 0; i < rows; i++)
            {
                grid.RowDefinitions.Add(new RTRowDefinition());
            }
            for (var j = 0; j < columns; j++)
            {
                grid.ColumnDefinitions.Add(new RTColumnDefinition());
            }
            for (var i = 0; i < rows; i++)
            {
                for (var j = 0; j < columns; j++)
                {
                    grid.Cells.Add(new CellPostion(i, j), new RTCell(grid));
                }
            }
        }

        /// <summary>
        /// Merges the cells from startRow/startColumn to endRow/endColumn (inclusive) into the
        /// top-left one, which takes the other cells' blocks after its own.
        /// </summary>
        public static void MergeCell(this RTGrid grid, int startRow, int endRow, int startColumn, int endColumn)
        {
            var first = grid.Cells.Keys.FirstOrDefault(k => k.Row == startRow && k.Column == startColumn);
            if (first == null)
            {
                return;
            }
            var target = grid.Cells[first];
            var merged = grid.Cells.Where(c => c.Key != first
                    && c.Key.Row >= startRow && c.Key.Row <= endRow
                    && c.Key.Column >= startColumn && c.Key.Column <= endColumn)
                .OrderBy(c => c.Key.Row).ThenBy(c => c.Key.Column).ToList();
            foreach (var pair in merged)
            {
                foreach (var block in pair.Value.Blocks.ToList())
                {
                    target.AddBlock(block);
                }
                grid.Cells.Remove(pair.Key);
            }
            first.RowSpan = endRow - startRow + 1;
            first.ColumnSpan = endColumn - startColumn + 1;
        }

        /// <summary>
        /// Inserts a row above or below the cell's rows; cells spanning the new row grow over it.
        /// </summary>
        public static void InsertRow(this RTGrid grid, CellPostion position, bool above)
        {
            var newRow = above ? position.Row : position.Row + position.RowSpan;
            var template = grid.RowDefinitions[position.Row];
            ShiftRows(grid, newRow, 1);
            grid.RowDefinitions.Insert(newRow, new RTRowDefinition { Height = template.Height, Type = template.Type });
            for (var column = 0; column < grid.ColumnDefinitions.Count; column++)
            {
                if (!IsCovered(grid, newRow, column))
                {
                    grid.Cells.Add(new CellPostion(newRow, column), new RTCell(grid));
                }
            }
        }

        /// <summary>
        /// Inserts a column left or right of the cell's columns, as wide as the cell's first
        /// column; the columns then shrink evenly so the table keeps its width.
        /// </summary>
        public static void InsertColumn(this RTGrid grid, CellPostion position, bool left)
        {
            var newColumn = left ? position.Column : position.Column + position.ColumnSpan;
            var total = grid.ColumnDefinitions.Sum(c => c.Width);
            ShiftColumns(grid, newColumn, 1);
            grid.ColumnDefinitions.Insert(newColumn, new RTColumnDefinition { Width = grid.ColumnDefinitions[position.Column].Width });
            var scale = total / grid.ColumnDefinitions.Sum(c => c.Width);
            grid.ColumnDefinitions.ForEach(c => c.Width *= scale);
            for (var row = 0; row < grid.RowDefinitions.Count; row++)
            {
                if (!IsCovered(grid, row, newColumn))
                {
                    grid.Cells.Add(new CellPostion(row, newColumn), new RTCell(grid));
                }
            }
        }

        /// <summary>
        /// Deletes a column: cells only in it go, cells spanning it shrink, its width goes to the
        /// column before it (or after it, for the first).
        /// </summary>
        public static void DeleteSelectedColumn(this RTGrid grid, int column)
        {
            foreach (var key in grid.Cells.Keys.ToList())
            {
                if (key.Column == column && key.ColumnSpan == 1)
                {
                    grid.Cells.Remove(key);
                }
                else if (key.Column <= column && column < key.Column + key.ColumnSpan)
                {
                    key.ColumnSpan--;
                }
                else if (key.Column > column)
                {
                    key.Column--;
                }
            }
            var width = grid.ColumnDefinitions[column].Width;
            grid.ColumnDefinitions.RemoveAt(column);
            if (grid.ColumnDefinitions.Count > 0)
            {
                grid.ColumnDefinitions[column > 0 ? column - 1 : 0].Width += width;
            }
        }

        /// <summary>
        /// Splits the cell into extraRows + 1 rows and extraColumns + 1 columns. A cell spanning
        /// a multiple of that many rows (columns) is divided among them; otherwise new rows
        /// (columns) share its height (width), and the other cells there span them.
        /// </summary>
        public static void SplitCell(this RTGrid grid, CellPostion position, int extraRows, int extraColumns)
        {
            if (extraColumns > 0)
            {
                var parts = extraColumns + 1;
                if (position.ColumnSpan < parts)
                {
                    var width = grid.ColumnDefinitions[position.Column].Width / parts;
                    ShiftColumns(grid, position.Column + 1, extraColumns, position);
                    grid.ColumnDefinitions[position.Column].Width = width;
                    for (var i = 1; i < parts; i++)
                    {
                        grid.ColumnDefinitions.Insert(position.Column + i, new RTColumnDefinition { Width = width });
                    }
                    position.ColumnSpan = parts;
                }
                var span = position.ColumnSpan / parts;
                position.ColumnSpan = span;
                for (var i = 1; i < parts; i++)
                {
                    grid.Cells.Add(new CellPostion(position.Row, position.Column + i * span, position.RowSpan, span), new RTCell(grid));
                }
            }
            if (extraRows > 0)
            {
                var parts = extraRows + 1;
                if (position.RowSpan < parts)
                {
                    var row = grid.RowDefinitions[position.Row];
                    ShiftRows(grid, position.Row + 1, extraRows, position);
                    for (var i = 1; i < parts; i++)
                    {
                        grid.RowDefinitions.Insert(position.Row + i, new RTRowDefinition { Height = row.Height, Type = row.Type });
                    }
                    position.RowSpan = parts;
                }
                var span = position.RowSpan / parts;
                position.RowSpan = span;
                for (var i = 1; i < parts; i++)
                {
                    grid.Cells.Add(new CellPostion(position.Row + i * span, position.Column, span, position.ColumnSpan), new RTCell(grid));
                }
            }
        }

        /// <summary>
        /// Sets the width of each column the cell spans.
        /// </summary>
        public static void SetWidth(this RTGrid grid, CellPostion position, double width)
        {
            for (var i = position.Column; i < position.Column + position.ColumnSpan; i++)
            {
                grid.ColumnDefinitions[i].Width = width;
            }
        }

        /// <summary>
        /// Sets the height and height type of each row the cell spans.
        /// </summary>
        public static void SetHeight(this RTGrid grid, CellPostion position, double height, WidthTypeEnum type)
        {
            for (var i = position.Row; i < position.Row + position.RowSpan; i++)
            {
                grid.RowDefinitions[i].Height = height;
                grid.RowDefinitions[i].Type = type;
            }
        }

        /// <summary>
        /// A copy of the document for an undo step of its page settings.
        /// </summary>
        public static ReportTemplateDocument CloneForUndoRedo(this ReportTemplateDocument document)
        {
            return document.Clone();
        }

        /// <summary>
        /// Gives the element the source's data binding and alignment (nothing to do when the
        /// source is the element itself, whose own properties were just changed).
        /// </summary>
        public static void UpdateElementProperty(this IElement element, IElement source)
        {
            if (ReferenceEquals(element, source))
            {
                return;
            }
            element.Tag = source.Tag;
            element.MeasureTag = source.MeasureTag;
            element.HorizontalAlignment = source.HorizontalAlignment;
            element.VerticalAlignment = source.VerticalAlignment;
        }

        private static bool IsCovered(RTGrid grid, int row, int column)
        {
            return grid.Cells.Keys.Any(k => k.Row <= row && row < k.Row + k.RowSpan
                && k.Column <= column && column < k.Column + k.ColumnSpan);
        }

        /// <summary>
        /// Makes room for count rows at row: later cells move down, cells across it (other than
        /// the one being split) span the new rows.
        /// </summary>
        private static void ShiftRows(RTGrid grid, int row, int count, CellPostion splitting = null)
        {
            foreach (var key in grid.Cells.Keys)
            {
                if (key.Row >= row)
                {
                    key.Row += count;
                }
                else if (key != splitting && key.Row + key.RowSpan > row - (splitting == null ? 0 : 1))
                {
                    key.RowSpan += count;
                }
            }
        }

        /// <summary>
        /// Makes room for count columns at column: later cells move right, cells across it (other
        /// than the one being split) span the new columns.
        /// </summary>
        private static void ShiftColumns(RTGrid grid, int column, int count, CellPostion splitting = null)
        {
            foreach (var key in grid.Cells.Keys)
            {
                if (key.Column >= column)
                {
                    key.Column += count;
                }
                else if (key != splitting && key.Column + key.ColumnSpan > column - (splitting == null ? 0 : 1))
                {
                    key.ColumnSpan += count;
                }
            }
        }
    }
}
