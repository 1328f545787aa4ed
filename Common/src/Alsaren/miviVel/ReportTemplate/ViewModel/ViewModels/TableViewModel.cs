using System.Linq;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a table: its cells, column widths, page breaking and borders. The table
    /// operations here record no undo step; their callers record one for the whole table.
    /// </summary>
    public class TableViewModel : GridViewModel
    {
        private bool _isAverageColumnWidth;

        /// <summary>
        /// Wraps the table.
        /// </summary>
        public TableViewModel(RTTable table, IElementViewModel parent) : base(table, parent)
        {
            var first = table.Cells.OrderBy(c => c.Key.Row).ThenBy(c => c.Key.Column).Select(c => c.Value).FirstOrDefault();
            var last = table.Cells.OrderBy(c => c.Key.Row).ThenBy(c => c.Key.Column).Select(c => c.Value).LastOrDefault();
            var borders = first?.Borders ?? new RTBorders();
            LeftBorder = new BorderViewModel(borders.Left);
            TopBorder = new BorderViewModel(borders.Top);
            VerticalBorder = new BorderViewModel(borders.Right);
            HorizontalBorder = new BorderViewModel(borders.Bottom);
            RightBorder = new BorderViewModel((last?.Borders ?? borders).Right);
            BottomBorder = new BorderViewModel((last?.Borders ?? borders).Bottom);
        }

        /// <summary>
        /// The table.
        /// </summary>
        public RTTable Table => (RTTable)Element;

        /// <summary>
        /// Whether the columns share the table width equally; turning it on evens them out.
        /// </summary>
        public bool IsAverageColumnWidth
        {
            get => _isAverageColumnWidth;
            set
            {
                _isAverageColumnWidth = value;
                if (value && ColumnDefinitions.Count > 0)
                {
                    var width = ColumnDefinitions.Sum(c => c.Width) / ColumnDefinitions.Count;
                    ColumnDefinitions.ForEach(c => c.Width = width);
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Whether a row may break across pages.
        /// </summary>
        public bool AllowBreakAcrossPages
        {
            get => Table.AllowBreakAcrossPages;
            set
            {
                Table.AllowBreakAcrossPages = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The cell last clicked.
        /// </summary>
        public CellViewModel CurrentCell { get; set; }

        /// <summary>
        /// The table's margin in points (its left margin indents it).
        /// </summary>
        public RTThickness TableMargin
        {
            get => ((ReportElement)Element).Margin;
            set
            {
                ((ReportElement)Element).Margin = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Clears the table's margin (before it is aligned anew).
        /// </summary>
        public void Resetmargin()
        {
            TableMargin = new RTThickness();
        }

        /// <summary>
        /// Whether the report leaves the table out when it has no data.
        /// </summary>
        public bool AutoHide
        {
            get => Table.AutoHide;
            set => Change(() => Table.AutoHide = value);
        }

        /// <summary>
        /// The outer left border (of the first cell).
        /// </summary>
        public BorderViewModel LeftBorder { get; }

        /// <summary>
        /// The outer top border (of the first cell).
        /// </summary>
        public BorderViewModel TopBorder { get; }

        /// <summary>
        /// The outer right border (of the last cell).
        /// </summary>
        public BorderViewModel RightBorder { get; }

        /// <summary>
        /// The outer bottom border (of the last cell).
        /// </summary>
        public BorderViewModel BottomBorder { get; }

        /// <summary>
        /// The inner vertical borders (as the first cell's right border).
        /// </summary>
        public BorderViewModel VerticalBorder { get; }

        /// <summary>
        /// The inner horizontal borders (as the first cell's bottom border).
        /// </summary>
        public BorderViewModel HorizontalBorder { get; }

        /// <summary>
        /// Sets every border of every cell.
        /// </summary>
        public void UpdateBorders(RTColor brush, RTBorderStyle style, float thickness)
        {
            foreach (var cell in Cells.Values)
            {
                cell.UpdateBorders(brush, style, thickness);
            }
            OnPropertyChanged(nameof(LeftBorder));
        }

        /// <summary>
        /// Merges the cells from startRow/startColumn to endRow/endColumn (inclusive) into one.
        /// </summary>
        public void MergeCell(int startRow, int endRow, int startColumn, int endColumn)
        {
            Table.MergeCell(startRow, endRow, startColumn, endColumn);
            ResetCells();
        }
    }
}
