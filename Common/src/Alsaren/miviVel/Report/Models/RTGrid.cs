using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A block of rows and columns whose cells, keyed by where they start and what they span,
    /// hold blocks of their own.
    /// </summary>
    [DataContract]
    public class RTGrid : BlockElement
    {
        /// <summary>
        /// Set while a merge removes columns: true keeps the view's columns, false removes the
        /// merged range; null (the designer's edits, which refresh the whole grid) for neither.
        /// </summary>
        public bool? IsMergeCell { get; set; }

        /// <summary>
        /// Set while a single row or column is deleted, for a view that removes just that one.
        /// </summary>
        public bool IsDelete { get; set; }

        /// <summary>
        /// The column being deleted while IsDelete.
        /// </summary>
        public int DeleteColumnIndex { get; set; } = -1;

        /// <summary>
        /// The row being deleted while IsDelete.
        /// </summary>
        public int DeleteRowIndex { get; set; } = -1;

        /// <summary>
        /// The first column a merge removes.
        /// </summary>
        public int MergeDeleteStartColumnIndex { get; set; }

        /// <summary>
        /// The last column a merge removes.
        /// </summary>
        public int MergeDeleteEndColumnIndex { get; set; }

        /// <summary>
        /// Set while a single column is inserted, for a view that makes room for just that one.
        /// </summary>
        public bool IsInsertColumn { get; set; }

        /// <summary>
        /// The width the other columns give up for an inserted column.
        /// </summary>
        public double DivideWidth { get; set; }

        /// <summary>
        /// An empty grid with no parent.
        /// </summary>
        public RTGrid()
        {
            SetDefaults();
        }

        /// <summary>
        /// An empty grid held by the given body.
        /// </summary>
        public RTGrid(IReportElement parent) : base(parent)
        {
            SetDefaults();
        }

        /// <summary>
        /// The cells by where they start and what they span.
        /// </summary>
        [DataMember]
        public Dictionary<CellPostion, ICell> Cells { get; set; }

        /// <summary>
        /// The rows.
        /// </summary>
        [DataMember]
        public List<RTRowDefinition> RowDefinitions { get; set; }

        /// <summary>
        /// The columns.
        /// </summary>
        [DataMember]
        public List<RTColumnDefinition> ColumnDefinitions { get; set; }

        /// <summary>
        /// The inline elements of every cell's blocks, nested tables included.
        /// </summary>
        public override IEnumerable<IElement> Elements => Cells.Values.SelectMany(c => c.Blocks).SelectMany(b => b.Elements);

        /// <summary>
        /// Makes the grid rows by columns with one empty cell at each place.
        /// </summary>
        public void SetCells(int rows, int columns)
        {
            SetDefaults();
            for (var i = 0; i < rows; i++)
            {
                RowDefinitions.Add(new RTRowDefinition());
            }

            for (var j = 0; j < columns; j++)
            {
                ColumnDefinitions.Add(new RTColumnDefinition());
            }

            AddMissingCells();
        }

        /// <summary>
        /// Inserts a row of empty cells above or below the given cell's rows; cells spanning
        /// across the new row grow by one.
        /// </summary>
        public void InsertRow(CellPostion position, bool isRowAbove = false)
        {
            var index = isRowAbove ? position.Row : position.Row + position.RowSpan;
            var source = RowDefinitions[isRowAbove ? position.Row : position.Row + position.RowSpan - 1];
            InsertLines(true, index, 1);
            RowDefinitions.Insert(index, new RTRowDefinition { Height = source.Height, MinHeight = source.MinHeight, Type = source.Type });
            AddMissingCells();
        }

        /// <summary>
        /// Inserts a column of empty cells left or right of the given cell's columns; cells
        /// spanning across the new column grow by one.
        /// </summary>
        public void InsertColumn(CellPostion position, bool isColLeft)
        {
            var index = isColLeft ? position.Column : position.Column + position.ColumnSpan;
            var source = ColumnDefinitions[isColLeft ? position.Column : position.Column + position.ColumnSpan - 1];
            InsertLines(false, index, 1);
            ColumnDefinitions.Insert(index, new RTColumnDefinition { Width = source.Width, Type = source.Type });
            AddMissingCells();
        }

        /// <summary>
        /// Splits a cell into 1 + extraRows rows and 1 + extraColumns columns. A cell spanning
        /// as many lines or more is cut into equal parts; a one-line cell gets new lines that
        /// share its height or width, and the other cells across them grow.
        /// </summary>
        public void SplitCell(CellPostion position, int extraRows, int extraColumns)
        {
            Split(position, true, extraRows + 1);
            Split(position, false, extraColumns + 1);
        }

        /// <summary>
        /// Replaces the cells starting within rows firstRow..lastRow and columns
        /// firstColumn..lastColumn by one empty cell spanning them, formatted as the first.
        /// </summary>
        public void MergeCell(int firstRow, int lastRow, int firstColumn, int lastColumn)
        {
            var first = this.GetCell(firstRow, firstColumn);
            foreach (var key in Cells.Keys.Where(k => k.Row >= firstRow && k.Row <= lastRow && k.Column >= firstColumn && k.Column <= lastColumn).ToList())
            {
                Cells.Remove(key);
            }

            var cell = new RTCell(this);
            if (first != null)
            {
                cell.Background = first.Background;
                cell.Borders = first.Borders;
                cell.HeightType = first.HeightType;
                cell.WidthType = first.WidthType;
                cell.HorizontalAlignment = first.HorizontalAlignment;
                cell.VerticalAlignment = first.VerticalAlignment;
            }

            Cells.Add(new CellPostion(firstRow, firstColumn, lastRow - firstRow + 1, lastColumn - firstColumn + 1), cell);
        }

        /// <summary>
        /// Sets every column the cell spans to the width.
        /// </summary>
        public void SetWidth(CellPostion position, double width)
        {
            foreach (var column in ColumnDefinitions.Skip(position.Column).Take(position.ColumnSpan))
            {
                column.Width = width;
            }
        }

        /// <summary>
        /// Sets every row the cell spans to the height (also its least height) and height type,
        /// and the cells starting in those rows to the height type.
        /// </summary>
        public void SetHeight(CellPostion position, double height, WidthTypeEnum heightType)
        {
            foreach (var row in RowDefinitions.Skip(position.Row).Take(position.RowSpan))
            {
                row.Height = height;
                row.MinHeight = height;
                row.Type = heightType;
            }

            foreach (var pair in Cells.Where(x => x.Key.Row >= position.Row && x.Key.Row < position.Row + position.RowSpan))
            {
                pair.Value.HeightType = heightType;
            }
        }

        /// <summary>
        /// Moves cells at or past index along rows (or columns) by count, and widens the cells
        /// spanning across index.
        /// </summary>
        private void InsertLines(bool rows, int index, int count)
        {
            foreach (var key in Cells.Keys)
            {
                if (Start(key, rows) >= index)
                {
                    SetStart(key, rows, Start(key, rows) + count);
                }
                else if (Start(key, rows) + Span(key, rows) > index)
                {
                    SetSpan(key, rows, Span(key, rows) + count);
                }
            }
        }

        /// <summary>
        /// Removes a row (or column): cells only in it go, cells spanning it shrink, later cells
        /// move back.
        /// </summary>
        internal void RemoveLine(bool rows, int index)
        {
            foreach (var key in Cells.Keys.ToList())
            {
                if (Start(key, rows) > index)
                {
                    SetStart(key, rows, Start(key, rows) - 1);
                }
                else if (Start(key, rows) + Span(key, rows) > index)
                {
                    if (Span(key, rows) == 1)
                    {
                        Cells.Remove(key);
                    }
                    else
                    {
                        SetSpan(key, rows, Span(key, rows) - 1);
                    }
                }
            }
        }

        private void Split(CellPostion position, bool rows, int parts)
        {
            var span = Span(position, rows);
            if (parts < 2)
            {
                return;
            }

            if (span == 1)
            {
                var start = Start(position, rows);
                foreach (var key in Cells.Keys.Where(k => k != position))
                {
                    if (Start(key, rows) > start)
                    {
                        SetStart(key, rows, Start(key, rows) + parts - 1);
                    }
                    else if (Start(key, rows) + Span(key, rows) > start)
                    {
                        SetSpan(key, rows, Span(key, rows) + parts - 1);
                    }
                }

                for (var k = 1; k < parts; k++)
                {
                    if (rows)
                    {
                        var height = RowDefinitions[start].Height / (parts - k + 1);
                        RowDefinitions[start].Height -= height;
                        RowDefinitions.Insert(start + 1, new RTRowDefinition { Height = height, MinHeight = height, Type = RowDefinitions[start].Type });
                    }
                    else
                    {
                        var width = ColumnDefinitions[start].Width / (parts - k + 1);
                        ColumnDefinitions[start].Width -= width;
                        ColumnDefinitions.Insert(start + 1, new RTColumnDefinition { Width = width, Type = ColumnDefinitions[start].Type });
                    }
                }

                span = parts;
            }

            var part = span / parts;
            SetSpan(position, rows, part);
            for (var k = 1; k < parts; k++)
            {
                var key = rows
                    ? new CellPostion(position.Row + k * part, position.Column, part, position.ColumnSpan)
                    : new CellPostion(position.Row, position.Column + k * part, position.RowSpan, part);
                Cells.Add(key, new RTCell(this));
            }
        }

        private void AddMissingCells()
        {
            for (var i = 0; i < RowDefinitions.Count; i++)
            {
                for (var j = 0; j < ColumnDefinitions.Count; j++)
                {
                    if (this.GetCell(i, j) == null)
                    {
                        Cells.Add(new CellPostion(i, j), new RTCell(this));
                    }
                }
            }
        }

        private static int Start(CellPostion key, bool rows) => rows ? key.Row : key.Column;

        private static int Span(CellPostion key, bool rows) => rows ? key.RowSpan : key.ColumnSpan;

        private static void SetStart(CellPostion key, bool rows, int value)
        {
            if (rows)
            {
                key.Row = value;
            }
            else
            {
                key.Column = value;
            }
        }

        private static void SetSpan(CellPostion key, bool rows, int value)
        {
            if (rows)
            {
                key.RowSpan = value;
            }
            else
            {
                key.ColumnSpan = value;
            }
        }

        private void SetDefaults()
        {
            Cells = new Dictionary<CellPostion, ICell>();
            RowDefinitions = new List<RTRowDefinition>();
            ColumnDefinitions = new List<RTColumnDefinition>();
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            SetDefaults();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            foreach (var cell in Cells.Values)
            {
                cell.Parent = this;
            }
        }
    }
}
