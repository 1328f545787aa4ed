/*
 * Backs the property panel for one table cell in the report designer. It offers commands to split,
 * insert, delete and merge, plus width, height and height-type properties, all acting on the
 * RTGrid that holds the cell's element. Each operation first finds the cell's grid position by
 * matching its Id among the RTCell values in table.Cells. It then checks size and span rules,
 * changes the grid or its TableViewModel, and brackets the change with an undo record: a snapshot
 * taken before, a clone of the table set as NewValue after, and the record pushed to
 * _undoredoManager. Width and height getters recompute totals from the column and row definitions
 * and cache them in fields that the setters compare against. The setters clamp the input and
 * spread it evenly over the spanned columns or rows.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Windows;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.Managers;
using Alsaren.IUS.Common.Utilities;
using Alsaren.IUS.Common.Client.ViewModels;

namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// 表格单元属性视图类
    /// </summary>
    public class CellElementSettingViewModel : BorderElementSettingViewModel
    {
        /// <summary>
        /// Requested number of pieces for a row split, bound to the panel; OnSplitCellRow reads it
        /// and does nothing when it is below 2.
        /// </summary>
        private int _rowCount;
        /// <summary>
        /// Requested number of pieces for a column split; OnSplitCellColumn reads it and does
        /// nothing when it is below 2.
        /// </summary>
        private int _columnCount;
        
        /// <summary>
        /// The cell being edited; every operation reaches the cell's element and its parent table
        /// through it.
        /// </summary>
        private readonly CellViewModel _cellViewModel;
        /// <summary>
        /// Shows hint messages when a split or a column insert is refused.
        /// </summary>
        private readonly IUiManager _uiManager;
        
        /// <summary>
        /// Last total width of the cell's spanned columns; GetColumnWidth refreshes it, the
        /// ColumnWidth setter compares against it, and SetWidth divides it by the column span.
        /// </summary>
        private double _columnWidth;
        /// <summary>
        /// Last total height of the cell's spanned rows; GetRowHeight refreshes it, and SetHeight
        /// divides it by the row span.
        /// </summary>
        private double _rowHeight;
        /// <summary>
        /// Width type copied from the cell view model at construction; the code here only stores
        /// and reports it.
        /// </summary>
        private WidthTypeEnum _widthType;
        /// <summary>
        /// Cached height type; GetHeightType overwrites it with the type of the cell's first row on
        /// each read, and GetRowHeight and SetHeight use it to choose between minimum and fixed
        /// heights.
        /// </summary>
        private WidthTypeEnum _heightType;

        /// <summary>
        /// Smallest width ColumnWidth accepts when shrinking, and the smallest per-piece width a
        /// column split may produce.
        /// </summary>
        private readonly double minWidth = 21.0;
        /// <summary>
        /// Lower bound applied by the RowHeight setter.
        /// </summary>
        private readonly double minHeight = 18.0;
        /// <summary>
        /// Upper bound applied by the RowHeight setter.
        /// </summary>
        private readonly double maxHeight = 5000.0;
        /// <summary>
        /// Column cap, checked two ways: against the table's column count after a split, and
        /// against the number of Cells entries in the busiest row before a column insert.
        /// </summary>
        private const int _maxColumnCount = 20;

        #region 拆分单元格命令

        /// <summary>
        /// 拆分单元格行命令
        /// </summary>
        public ButtonCommand SplitCellRowCommand { get; private set; }

        /// <summary>
        /// 拆分单元格列命令
        /// </summary>
        public ButtonCommand SplitCellColumnCommand { get; private set; }

        #endregion

        #region 插入行列命令

        /// <summary>
        /// 插入行上方命令
        /// </summary>
        public ButtonCommand InsertRowAboveCommand { get; private set; }

        /// <summary>
        /// 插入行下方命令
        /// </summary>
        public ButtonCommand InsertRowBelowCommand { get; private set; }

        /// <summary>
        /// 插入列左侧命令
        /// </summary>
        public ButtonCommand InsertColLeftCommand { get; private set; }

        /// <summary>
        /// 插入列右侧命令
        /// </summary>
        public ButtonCommand InsertColRightCommand { get; private set; }

        #endregion

        #region 删除行列命令

        /// <summary>
        /// 删除当前行命令
        /// </summary>
        public ButtonCommand DeleteRowCommand { get; private set; }

        /// <summary>
        /// 删除当前列命令
        /// </summary>
        public ButtonCommand DeleteColumnCommand { get; private set; }

        #endregion

        #region 合并单元格命令

        /// <summary>
        /// 合并上一单元格
        /// </summary>
        public ButtonCommand MergeAboveCellCommand { get; private set; }

        /// <summary>
        /// 合并下一单元格
        /// </summary>
        public ButtonCommand MergeBelowCellCommand { get; private set; }

        /// <summary>
        /// 合并左边单元格
        /// </summary>
        public ButtonCommand MergeLeftCellCommand { get; private set; }

        /// <summary>
        /// 合并右边单元格
        /// </summary>
        public ButtonCommand MergeRightCellCommand { get; private set; }

        #endregion

        #region 单元格属性

        /// <summary>
        /// 拆分行数
        /// </summary>
        public int RowCount
        {
            get => _rowCount;
            set
            {
                if (_rowCount != value)
                {
                    _rowCount = value;
                    OnPropertyChanged(() => RowCount);
                }
            }
        }

        /// <summary>
        /// 宽度类型
        /// </summary>
        public WidthTypeEnum WidthType
        {
            get => _widthType;
            set
            {
                if (_widthType != value)
                {
                    _widthType = value;
                    OnPropertyChanged(() => WidthType);
                }
            }
        }

        /// <summary>
        /// 高度类型
        /// </summary>
        public WidthTypeEnum HeightType
        {
            // Reads from the table on every access, so the value follows the cell's first row even
            // after another cell in that row changed it.
            get => GetHeightType();
            set
            {
                // Compares against the cached field, which the getter refreshes on each read.
                if (_heightType != value)
                {
                    var  element = _cellViewModel.GetElement();
                    if (element == null)
                    {
                        return;
                    }
                    if (element.Parent is RTGrid table)
                    {
                        // The undo record has to be created before the row's cells and heights
                        // change, because it captures the table's prior state.
                        var undoRedoValue = CreateUpdateElementUndoRedo(table);
                        _heightType = value;
                        var tableViewModel = (TableViewModel)_cellViewModel.Parent;
                        // Finds the row of this cell's view model in the table view model's
                        // position map.
                        var currentRow = tableViewModel.Cells.First(x => x.Value == _cellViewModel).Key.Row;
                        // Every cell view model starting in the same row gets the new type, so the
                        // whole row reports one height type.
                        tableViewModel.Cells.Where(x => x.Key.Row == currentRow).Select(x => x.Value)
                            .ToList()
                            .ForEach(x => { x.HeightType = value; });
                        // Reapplies the current height under the new type; SetHeight is called
                        // without its own undo entry, so the single record here covers both the
                        // type change and the height change.
                        SetHeight();
                        OnPropertyChanged(() => HeightType);
                        // The after-state is a clone of the table, taken once both the type and
                        // the height have been applied.
                        undoRedoValue.NewValue = CreateUndoReDoValue(table.Clone());
                        _undoredoManager.AddUndoStack(undoRedoValue);
                    }
                }
            }
        }

        /// <summary>
        /// 列数
        /// </summary>
        public int ColumnCount
        {
            get => _columnCount;
            set
            {
                if (_columnCount != value)
                {
                    _columnCount = value;
                    OnPropertyChanged(() => ColumnCount);
                }
            }
        }

        /// <summary>
        /// 单元格宽度
        /// </summary>
        public double ColumnWidth
        {
            get => GetColumnWidth();
            set
            {
                if (_columnWidth != value)
                {
                    //表格是否为平均列宽
                    if ((_cellViewModel.Parent as TableViewModel)?.IsAverageColumnWidth == true)
                    {
                        // When the table spreads column widths evenly, a per-cell width is ignored
                        // and nothing is stored or applied.
                        return;
                    }
                    double adjustVal = value;
                    // Growing is limited by the table's maximum width, and shrinking only by
                    // minWidth, so each direction checks a different bound.
                    if (value > _columnWidth)
                    {
                        var curVal = CalcActualWidth(value);
                        // A negative allowance, which happens when the other columns already
                        // exceed the maximum, is stored as 0.
                        adjustVal = curVal > 0?curVal:0;
                    }
                    else
                    {
                        if (value < minWidth)
                        {
                            // For example, entering 10 stores 21.
                            adjustVal = minWidth;
                        }
                        
                    }
                    // SetWidth reads _columnWidth, so the adjusted value must be stored before the
                    // call.
                    _columnWidth = adjustVal;
                    SetWidth();
                    OnPropertyChanged(() => ColumnWidth);
                }
            }
        }

        /// <summary>
        /// 行高
        /// </summary>
        public double RowHeight
        {
            get => GetRowHeight();
            set
            {
                double adjustVal = value;
                if (_rowHeight != value)
                {
                    // Both checks test the raw value, so at most one of them fires; for example, 3
                    // becomes 18 and 6000 becomes 5000.
                    if (value < minHeight)
                    {
                        adjustVal = minHeight;
                    }

                    if (value > maxHeight)
                    {
                        adjustVal = maxHeight;
                    }
                    _rowHeight = adjustVal;
                    // Passing true makes SetHeight push its own undo entry, unlike the call from
                    // the HeightType setter.
                    SetHeight(true);
                    OnPropertyChanged(() => RowHeight);
                }
            }
        }

        /// <summary>
        /// Returns the width the cell may take. That is the request as given, or the table's
        /// maximum width minus the widths of all columns outside the cell's span when the request
        /// would exceed it. For example, with a maximum of 500, other columns totalling 380 and a
        /// request of 150, it returns 120. It returns 0 when the cell has no element, and the
        /// request unchanged when the element is not in an RTGrid.
        /// </summary>
        private double CalcActualWidth(double value)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return 0;
            }

            if (currentCell.Parent is RTGrid table)
            {
                var position = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null &&
                                                               ((RTCell) a.Value).Id == currentCell.Id).Key;

                var maxWidth = table.GetMaxWidth();
                double oldWidth = 0.0;
                for (int i = 0; i < table.ColumnDefinitions.Count; i++)
                {
                    // Skips the columns the cell covers, from Column through Column + ColumnSpan -
                    // 1, so only the remaining columns are summed.
                    if (i < position.Column || i > position.Column + position.ColumnSpan - 1)
                    {
                        oldWidth += table.ColumnDefinitions[i].Width;
                    }
                }
                if ((oldWidth + value) > maxWidth)
                {
                    // Can be negative if the other columns already exceed the maximum.
                    return (maxWidth - oldWidth);
                }
            }

            return value;
        }

        #endregion

        public CellElementSettingViewModel(CellViewModel cellViewModel): base(cellViewModel)
        {
            // The UI manager is fetched from the application-wide manager registry at
            // construction.
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            _cellViewModel = cellViewModel;

            // Borders are handed to the base class in left, top, right, bottom order.
            var borders = new List<BorderViewModel>
            {
                _cellViewModel.LeftBorder,
                _cellViewModel.TopBorder,
                _cellViewModel.RightBorder,
                _cellViewModel.BottomBorder
            };

            // Cached type values are taken from the cell view model so the fields hold something
            // before any getter runs.
            _widthType = cellViewModel.WidthType;
            _heightType = cellViewModel.HeightType;

            InitializeBorders(borders);

            SplitCellRowCommand = new ButtonCommand(OnSplitCellRow, "SplitCellRow");
            SplitCellColumnCommand = new ButtonCommand(OnSplitCellColumn, "SplitCellColumn");

            InsertRowAboveCommand = new ButtonCommand(OnInsertRowAbove, "InsertRowAbove");
            InsertRowBelowCommand = new ButtonCommand(OnInsertRowBelow, "InsertRowBelow");
            InsertColLeftCommand = new ButtonCommand(OnInsertColLeft, "InsertColLeft");
            InsertColRightCommand = new ButtonCommand(OnInsertColRight, "InsertColRight");

            DeleteRowCommand = new ButtonCommand(OnDeleteRow, "DeleteRow");
            DeleteColumnCommand = new ButtonCommand(OnDeleteColumn, "DeleteColumn");

            // Only the four merge commands get a can-execute predicate, letting the view disable
            // them when no neighbour with a matching span exists.
            MergeAboveCellCommand = new ButtonCommand(OnMergeAboveCell, "MergeAboveCell", CanMergeAboveExecuted);
            MergeBelowCellCommand = new ButtonCommand(OnMergeBelowCell, "MergeBelowCell", CanMergeBelowExecuted);
            MergeLeftCellCommand = new ButtonCommand(OnMergeLeftCell, "MergeLeftCell", CanMergeLeftExecuted);
            MergeRightCellCommand = new ButtonCommand(OnMergeRightCell, "MergeRightCell", CanMergeRightExecuted);
        }

        /// <summary>
        /// 合并当前单元格右边单元格
        /// </summary>
        /// <param name="obj"></param>
        private void OnMergeRightCell(object obj)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return;
            }
            if (currentCell.Parent is RTGrid table)
            {
                if (_cellViewModel.Parent is TableViewModel tableViewModel)
                {
                    // Finds the cell's grid position by matching its Id against each RTCell in
                    // table.Cells; the same search is repeated to fetch its blocks.
                    var currentPosition = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell) a.Value).Id == currentCell.Id).Key;
                    // Blocks are captured before merging, because MergeCell changes which cells
                    // the table holds.
                    var currentBlocks = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Value.Blocks;

                    // The right neighbour starts in the same row at the column just past this
                    // cell's span; a cell at column 1 spanning 2 looks for column 3.
                    var nextPosition = table.Cells.FirstOrDefault(a => a.Key.Column == currentPosition.Column + currentPosition.ColumnSpan && a.Key.Row == currentPosition.Row).Key;
                    if (nextPosition == null)
                    {
                        // Without a neighbour nothing changes and no undo record is created.
                        return;
                    }
                    var nextBlocks = table.Cells.FirstOrDefault(a => a.Key.Column == currentPosition.Column + currentPosition.ColumnSpan && a.Key.Row == currentPosition.Row).Value.Blocks;
                    var undoRedoValue = CreateUpdateElementUndoRedo(table);
                    // The merge rectangle runs from this cell's top-left to the neighbour's
                    // bottom-right; with the neighbour at column 3 spanning 1, columns 1 through 3
                    // are merged.
                    tableViewModel.MergeCell(currentPosition.Row, nextPosition.Row + nextPosition.RowSpan - 1, currentPosition.Column, nextPosition.Column + nextPosition.ColumnSpan - 1);
                    // The surviving cell is the one at this cell's original top-left, and it
                    // receives this cell's blocks followed by the neighbour's.
                    var newActiveCell = table.Cells.FirstOrDefault(a => a.Key.Row == currentPosition.Row && a.Key.Column == currentPosition.Column).Value;
                    AfterMergeCell(newActiveCell, table, currentBlocks, nextBlocks);
                    undoRedoValue.NewValue = CreateUndoReDoValue(table.Clone());
                    _undoredoManager.AddUndoStack(undoRedoValue);
                }
            }
        }


        /// <summary>
        /// 合并当前单元格左边单元格
        /// </summary>
        /// <param name="obj"></param>
        private void OnMergeLeftCell(object obj)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return;
            }
            if (currentCell.Parent is RTGrid table)
            {
                if (_cellViewModel.Parent is TableViewModel tableViewModel)
                {
                    var currentPosition = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Key;
                    var currentBlocks = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Value.Blocks;

                    // The left neighbour is the cell whose last column (Column + ColumnSpan - 1)
                    // is just before this cell and that starts in the same row; with the current
                    // cell at column 3, a neighbour at column 1 spanning 2 ends at column 2 and
                    // matches.
                    var leftCellPosition = table.Cells.FirstOrDefault(a => a.Key.Column + a.Key.ColumnSpan - 1  == currentPosition.Column - 1 && a.Key.Row == currentPosition.Row).Key;
                    if (leftCellPosition == null)
                    {
                        return;
                    }
                    var leftCellBlocks = table.Cells.FirstOrDefault(a => a.Key.Column + a.Key.ColumnSpan - 1 == currentPosition.Column - 1 && a.Key.Row == currentPosition.Row).Value.Blocks;
                    var undoRedoValue = CreateUpdateElementUndoRedo(table);
                    // The rectangle runs from the neighbour's top-left to this cell's
                    // bottom-right.
                    tableViewModel.MergeCell(leftCellPosition.Row, currentPosition.Row + currentPosition.RowSpan - 1,
                        leftCellPosition.Column, currentPosition.Column + currentPosition.ColumnSpan - 1);
                    // The survivor sits at the left neighbour's position, and its blocks are added
                    // first so content stays in left-to-right order.
                    var newActiveCell = table.Cells.FirstOrDefault(a => a.Key.Row == leftCellPosition.Row && a.Key.Column == leftCellPosition.Column).Value;
                    AfterMergeCell(newActiveCell, table, leftCellBlocks, currentBlocks);
                    undoRedoValue.NewValue = CreateUndoReDoValue(table.Clone());
                    _undoredoManager.AddUndoStack(undoRedoValue);
                }
            }
        }

        /// <summary>
        /// 合并当前单元格下方单元格
        /// </summary>
        /// <param name="obj"></param>
        private void OnMergeBelowCell(object obj)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return;
            }
            if (currentCell.Parent is RTGrid table)
            {
                if (_cellViewModel.Parent is TableViewModel tableViewModel)
                {
                    var currentPosition = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Key;
                    var currentBlocks = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Value.Blocks;

                    // The cell below starts at row Row + RowSpan in the same column; a cell at row
                    // 2 spanning 2 looks for row 4.
                    var nextPosition = table.Cells.FirstOrDefault(a => a.Key.Row == currentPosition.Row + currentPosition.RowSpan  && a.Key.Column == currentPosition.Column).Key;
                    if (nextPosition == null)
                    {
                        return;
                    }
                    var nextBlocks = table.Cells.FirstOrDefault(a => a.Key.Row == currentPosition.Row + currentPosition.RowSpan && a.Key.Column == currentPosition.Column).Value.Blocks;
                    var undoRedoValue = CreateUpdateElementUndoRedo(table);
                    // Rows run from this cell's top through the lower cell's last row, and columns
                    // through the lower cell's last column.
                    tableViewModel.MergeCell(currentPosition.Row, nextPosition.Row + nextPosition.RowSpan - 1, currentPosition.Column, nextPosition.Column + nextPosition.ColumnSpan - 1);
                    var newActiveCell = table.Cells.FirstOrDefault(a => a.Key.Row == currentPosition.Row && a.Key.Column == currentPosition.Column).Value;
                    AfterMergeCell(newActiveCell, table, currentBlocks, nextBlocks);
                    undoRedoValue.NewValue = CreateUndoReDoValue(table.Clone());
                    _undoredoManager.AddUndoStack(undoRedoValue);
                }
            }
        }


        /// <summary>
        /// 合并当前单元格上方单元格
        /// </summary>
        /// <param name="obj"></param>
        private void OnMergeAboveCell(object obj)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return;
            }
            if (currentCell.Parent is RTGrid table)
            {
                if (_cellViewModel.Parent is TableViewModel tableViewModel)
                {
                    var currentPosition = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Key;
                    var currentBlocks = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Value.Blocks;

                    // The cell above is the one whose last row is just before this cell's first
                    // row, starting in the same column.
                    var aboveCellPosition = table.Cells.FirstOrDefault(a => a.Key.Row + a.Key.RowSpan - 1 == currentPosition.Row - 1 && a.Key.Column == currentPosition.Column).Key;
                    if (aboveCellPosition == null)
                    {
                        return;
                    }
                    var aboveBlocks = table.Cells.FirstOrDefault(a => a.Key.Row + a.Key.RowSpan - 1 == currentPosition.Row - 1 && a.Key.Column == currentPosition.Column).Value.Blocks;
                    var undoRedoValue = CreateUpdateElementUndoRedo(table);
                    tableViewModel.MergeCell(aboveCellPosition.Row, currentPosition.Row + currentPosition.RowSpan - 1,
                        aboveCellPosition.Column, currentPosition.Column + currentPosition.ColumnSpan - 1);
                    // The survivor sits at the upper cell's position, and its blocks come first so
                    // content stays in top-to-bottom order.
                    var newActiveCell = table.Cells.FirstOrDefault(a => a.Key.Row == aboveCellPosition.Row && a.Key.Column == aboveCellPosition.Column).Value;
                    AfterMergeCell(newActiveCell, table, aboveBlocks, currentBlocks);
                    undoRedoValue.NewValue = CreateUndoReDoValue(table.Clone());
                    _undoredoManager.AddUndoStack(undoRedoValue);
                }
            }
        }

        /// <summary>
        /// Moves both block lists into the surviving cell in order, setting each block's Parent
        /// before adding it. It then tells the document that the merged cell is now current. When
        /// newActiveCell is null, no block is moved and no event is raised.
        /// </summary>
        private void AfterMergeCell(ICell newActiveCell, RTGrid table, IReadOnlyList<IBlockElement> oldCellBlocks, 
            IReadOnlyList<IBlockElement> newCellBlocks)
        {
            if (newActiveCell != null)
            {
                foreach (var block in oldCellBlocks)
                {
                    block.Parent = newActiveCell;
                    newActiveCell.AddBlock(block);
                }

                foreach (var block in newCellBlocks)
                {
                    block.Parent = newActiveCell;
                    newActiveCell.AddBlock(block);
                }

                // Null-conditional call: if the table has no report template document, the merge
                // still stands but no change is raised.
                table.GetReportTemplateDocument()?.RaiseCurrentElementChanged(newActiveCell);
            }
        }

        /// <summary>
        /// 判断合并上方是否可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanMergeAboveExecuted(object arg)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return false;
            }
            if (currentCell.Parent is RTGrid table)
            {
                var currentPosition = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Key;
                if (currentPosition == null)
                {
                    return false;
                }

                // Enabled when a cell ending in the row above starts in the same column and has
                // the same ColumnSpan; a 2-wide cell cannot merge upward into a 1-wide one.
                return table.Cells.Any(a => a.Key.Row + a.Key.RowSpan - 1 == currentPosition.Row - 1 && a.Key.Column == currentPosition.Column && a.Key.ColumnSpan == currentPosition.ColumnSpan);
            }

            return false;
        }

        /// <summary>
        /// 判断合并下方是否可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanMergeBelowExecuted(object arg)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return false;
            }
            if (currentCell.Parent is RTGrid table)
            {
                var currentPosition = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Key;
                if (currentPosition == null)
                {
                    return false;
                }
                // Enabled when a cell starts in the row just below this cell's span, in the same
                // column, with the same ColumnSpan.
                return table.Cells.Any(a => a.Key.Row == currentPosition.Row + currentPosition.RowSpan && a.Key.Column == currentPosition.Column && a.Key.ColumnSpan == currentPosition.ColumnSpan);
            }

            return false;
        }


        /// <summary>
        /// 判断合并左方是否可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanMergeLeftExecuted(object arg)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return false;
            }
            if (currentCell.Parent is RTGrid table)
            {
                var currentPosition = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Key;
                if (currentPosition == null)
                {
                    return false;
                }
                // Enabled when a cell ending in the column to the left starts in the same row and
                // has the same RowSpan.
                return table.Cells.Any(a => a.Key.Column + a.Key.ColumnSpan - 1 == currentPosition.Column - 1 && a.Key.Row == currentPosition.Row && a.Key.RowSpan == currentPosition.RowSpan);
            }

            return false;
        }


        /// <summary>
        /// 判断合并右方是否可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanMergeRightExecuted(object arg)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return false;
            }
            if (currentCell.Parent is RTGrid table)
            {
                var currentPosition = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Key;
                if (currentPosition == null)
                {
                    return false;
                }
                // Enabled when a cell starts in the column just past this cell's span, in the same
                // row, with the same RowSpan.
                return table.Cells.Any(a => a.Key.Column == currentPosition.Column + currentPosition.ColumnSpan && a.Key.Row == currentPosition.Row && a.Key.RowSpan == currentPosition.RowSpan);
            }

            return false;
        }

        /// <summary>
        /// Applies the base class's current brush, style and thickness to the cell, with an undo
        /// record built from the cell's element rather than from the whole table.
        /// </summary>
        protected override void UpdateBorders()
        {
            var undoRedoValue = CreateUpdateElementUndoRedo(_cellViewModel.Element);
            _cellViewModel.UpdateBorders(BorderBrush, BorderStyle, Thickness);
            undoRedoValue.NewValue = CreateUndoReDoValue(((IElement) _cellViewModel.Element).Clone());
            _undoredoManager.AddUndoStack(undoRedoValue);
        }

        /// <summary>
        /// 按行拆分
        /// </summary>
        /// <param name="obj"></param>
        private void OnSplitCellRow(object obj)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return;
            }
            if (currentCell.Parent is RTGrid table)
            {
                var position = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell) a.Value).Id == currentCell.Id).Key;
                if (position == null)
                {
                    return;
                }
                // Fewer than two pieces is no split, so nothing happens.
                if (RowCount < 2)
                {
                    return;
                }
                // A spanned cell split into no more pieces than its span must divide evenly; a
                // span of 4 into 2 passes, but a span of 4 into 3 shows the message with the span
                // filled in.
                if (RowCount != 0 && position.RowSpan >= RowCount && position.RowSpan % RowCount != 0)
                {
                    _uiManager.ShowHintMessage(string.Format(TranslateHelper.Translate("SplitRowCountErrorMsg"), position.RowSpan));
                    return;
                }

                // A multi-row cell may not be split into more pieces than its span, and this case
                // returns without a message; a single-row cell passes both checks for any count of
                // 2 or more.
                if (position.RowSpan > 1 && position.RowSpan < RowCount)
                {
                    return;
                }
                var undoRedoValue = CreateUpdateElementUndoRedo(table);
                    // Passes one less than the requested count as the row argument and 0 as the
                    // column argument.
                    table.SplitCell(position, RowCount - 1, 0);
                    undoRedoValue.NewValue = CreateUndoReDoValue(table.Clone());
                    _undoredoManager.AddUndoStack(undoRedoValue);
            }
        }


        /// <summary>
        /// 按列拆分
        /// </summary>
        /// <param name="obj"></param>
        private void OnSplitCellColumn(object obj)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return;
            }
            if (currentCell.Parent is RTGrid table)
            {
                var position = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell) a.Value).Id == currentCell.Id).Key;

                if (position == null)
                {
                    return;
                }
                if (ColumnCount < 2)
                {
                    return;
                }
                // Keeps the resulting column count within the cap; with 18 columns and a cell
                // spanning 2, splitting into 4 gives 20 and passes, while splitting into 5 gives
                // 21 and is refused.
                if (ColumnCount + table.ColumnDefinitions.Count - position.ColumnSpan > _maxColumnCount)
                {
                    _uiManager.ShowHintMessage("SplitColumnOverMaxCount");
                    return;
                }
                // Same even-division rule as the row split, and it reuses the row split's message
                // key.
                if (ColumnCount != 0 && position.ColumnSpan >= ColumnCount && position.ColumnSpan % ColumnCount != 0)
                {
                    _uiManager.ShowHintMessage(string.Format(TranslateHelper.Translate("SplitRowCountErrorMsg"), position.ColumnSpan));
                    return;
                }

                // Sums the widths of the columns the cell spans.
                var oldWidth = 0.0;
                for (var i = position.Column; i < position.Column + position.ColumnSpan; i++)
                {
                    oldWidth += table.ColumnDefinitions[i].Width;
                }

                // Each piece must be at least minWidth; splitting 60 into 3 gives 20, which is
                // below 21, so it is refused.
                if (oldWidth/ ColumnCount < minWidth)
                {
                    _uiManager.ShowHintMessage("CannotSplitColumnMsg");
                    return;
                }
                // Unlike the row split, a column split into more pieces than a multi-column span
                // shows a message.
                if (position.ColumnSpan > 1 && position.ColumnSpan < ColumnCount)
                {
                    _uiManager.ShowHintMessage("CannotSplitCellMsg");
                    return;
                }
                var undoRedoValue = CreateUpdateElementUndoRedo(table);
                // Passes 0 as the row argument and one less than the requested count as the column
                // argument.
                table.SplitCell(position, 0, ColumnCount - 1);
                undoRedoValue.NewValue = CreateUndoReDoValue(table.Clone());
                _undoredoManager.AddUndoStack(undoRedoValue);
            }
        }

        /// <summary>
        /// 插入行上方
        /// </summary>
        /// <param name="obj"></param>
        private void OnInsertRowAbove(object obj)
        {
            InsertRow(true);
        }

        /// <summary>
        /// 插入行下方
        /// </summary>
        /// <param name="obj"></param>
        private void OnInsertRowBelow(object obj)
        {
            InsertRow(false);
        }

        /// <summary>
        /// 插入行
        /// </summary>
        /// <param name="isRowAbove"></param>
        private void InsertRow(bool isRowAbove)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return;
            }
            if (currentCell.Parent is RTGrid table)
            {
                // The position comes from the same Id lookup used throughout, and a cell not found
                // in the table ends the insert.
                var position = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell) a.Value).Id == currentCell.Id).Key;
                if (position == null)
                {
                    return;
                }
                var undoRedoValue = CreateUpdateElementUndoRedo(table);
                // The flag chooses above (true) or below (false) the cell's position.
                table.InsertRow(position, isRowAbove);
                undoRedoValue.NewValue = CreateUndoReDoValue(table.Clone());
                _undoredoManager.AddUndoStack(undoRedoValue);
            }
        }

        /// <summary>
        /// 插入列
        /// </summary>
        /// <param name="isColLeft"></param>
        private void InsertColumn(bool isColLeft)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return;
            }
            if (currentCell.Parent is RTGrid table)
            {
                // Counts the Cells entries in each row and refuses when the busiest row already
                // holds 20; this check runs before the cell's position is looked up.
                if (table.Cells.GroupBy(a => a.Key.Row).Max(a => a.Count()) >= _maxColumnCount)
                {
                    _uiManager.ShowHintMessage("InsertColumnOverMaxCount");
                    return;
                }
                var position = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Key;
                if (position == null)
                {
                    return;
                }
                var undoRedoValue = CreateUpdateElementUndoRedo(table);
                // The flag chooses left (true) or right (false) of the cell's position.
                table.InsertColumn(position, isColLeft);
                undoRedoValue.NewValue = CreateUndoReDoValue(table.Clone());
                _undoredoManager.AddUndoStack(undoRedoValue);
            }

        }

        /// <summary>
        /// 插入列左侧
        /// </summary>
        /// <param name="obj"></param>
        private void OnInsertColLeft(object obj)
        {
            InsertColumn(true);
        }

        /// <summary>
        /// 插入列右侧
        /// </summary>
        /// <param name="obj"></param>

        private void OnInsertColRight(object obj)
        {
            InsertColumn(false);
        }

        /// <summary>
        /// 删除列
        /// </summary>
        /// <param name="obj"></param>
        private void OnDeleteColumn(object obj)
        {
            Delete(false);
        }

        /// <summary>
        /// 删除行
        /// </summary>
        /// <param name="obj"></param>
        private void OnDeleteRow(object obj)
        {
            Delete(true);
        }


        /// <summary>
        /// Removes the cell's row or column. When the table has one row (or one column) and the
        /// cell belongs to a TableViewModel, it deletes the whole table instead.
        /// </summary>
        private void Delete(bool isRow)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return;
            }
            if (currentCell.Parent is RTGrid table)
            {
                var position = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell) a.Value).Id == currentCell.Id).Key;
                if (position == null)
                {
                    return;
                }

                // The undo record is created before either branch changes the table.
                var undoRedoValue = CreateUpdateElementUndoRedo(table);
                if (isRow)
                {
                    if (table.RowDefinitions.Count == 1)
                    {
                        if (_cellViewModel.Parent is TableViewModel tableViewModel)
                        {
                            // Deleting the table returns here, so the undo record created above is
                            // not pushed.
                            tableViewModel.Delete();
                            return;
                        }
                    }
                    // Passes the cell's starting row, so a multi-row cell removes its top row.
                    table.DeleteSelectedRow(position.Row);
                }
                else
                {
                    if (table.ColumnDefinitions.Count == 1)
                    {
                        if (_cellViewModel.Parent is TableViewModel tableViewModel)
                        {
                            tableViewModel.Delete();
                            return;
                        }
                    }
                    // Passes the cell's starting column, so a multi-column cell removes its
                    // leftmost column.
                    table.DeleteSelectedColumn(position.Column);
                }
                
                undoRedoValue.NewValue = CreateUndoReDoValue(table.Clone());
                _undoredoManager.AddUndoStack(undoRedoValue);
            }
        }

        /// <summary>
        /// Sums the widths of the columns the cell spans and caches the total; spanned columns of
        /// 40 and 60 give 100. It returns 0 when there is no element or it is not in an RTGrid.
        /// </summary>
        private double GetColumnWidth()
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return 0;
            }
            if (currentCell.Parent is RTGrid table)
            {
                var position = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell) a.Value).Id == currentCell.Id).Key;

                var width = 0.0;
                for (var i = position.Column; i <= position.Column + position.ColumnSpan - 1; i++)
                {
                    width += table.ColumnDefinitions[i].Width;
                }

                _columnWidth = width;
                return width;
            }

            return 0;
        }

        /// <summary>
        /// Splits the cached width evenly across the spanned columns, so 120 over a span of 3 sets
        /// 40 each. Each call pushes its own undo entry.
        /// </summary>
        private void SetWidth()
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return;
            }
            if (currentCell.Parent is RTGrid table)
            {
                var undoRedoValue = CreateUpdateElementUndoRedo(table);
                var position = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell) a.Value).Id == currentCell.Id).Key;
                double avgWidth = _columnWidth / position.ColumnSpan;
                table.SetWidth(position, avgWidth);
                undoRedoValue.NewValue = CreateUndoReDoValue(table.Clone());
                _undoredoManager.AddUndoStack(undoRedoValue);
            }
        }

        /// <summary>
        /// Sums the spanned rows' heights and caches the total; spanned rows of 30 and 40 give 70.
        /// It returns 0 when there is no element or it is not in an RTGrid.
        /// </summary>
        private double GetRowHeight()
        {
            var  currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return 0;
            }
            if (currentCell.Parent is RTGrid table)
            {
                var position = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Key;

                var height = 0.0;
                for (var i = position.Row; i <= position.Row + position.RowSpan - 1; i++)
                {
                    // Under Fit each row's MinHeight is summed; otherwise its fixed Height is
                    // summed.
                    if (_heightType == WidthTypeEnum.Fit)
                    {
                        height += table.RowDefinitions[i].MinHeight;
                    }
                    else
                    {
                        height += table.RowDefinitions[i].Height;
                    }
                }

                _rowHeight = height;
                return height;
            }

            return 0;
        }

        /// <summary>
        /// Divides the cached height evenly over the spanned rows and applies it with the cached
        /// height type, so 100 over a span of 2 sets 50 per row.
        /// </summary>
        private void SetHeight(bool isNeedAddUndoRedo = false)
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return;
            }
            if (currentCell.Parent is RTGrid table)
            {
                var undoRedoValue = CreateUpdateElementUndoRedo(table);

                var position = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell) a.Value).Id == currentCell.Id).Key;
                double avgHeight = _rowHeight / position.RowSpan;
                table.SetHeight(position, avgHeight, _heightType);
                // Only the RowHeight setter passes true; the HeightType setter wraps this call in
                // its own record, so the record built here is dropped.
                if (isNeedAddUndoRedo)
                {
                    undoRedoValue.NewValue = CreateUndoReDoValue(table.Clone());
                    _undoredoManager.AddUndoStack(undoRedoValue);
                }
                else
                {
                    undoRedoValue = null;
                }
            }
        }

        /// <summary>
        /// Reads the height type from the table and refreshes the cache. It falls back to Fit when
        /// there is no element or it is not in an RTGrid.
        /// </summary>
        private WidthTypeEnum GetHeightType()
        {
            var currentCell = _cellViewModel.GetElement();
            if (currentCell == null)
            {
                return WidthTypeEnum.Fit;
            }
            if (currentCell.Parent is RTGrid table)
            {
                var position = table.Cells.FirstOrDefault(a => (a.Value as RTCell) != null && ((RTCell)a.Value).Id == currentCell.Id).Key;

                // Only the first spanned row is read, so a multi-row cell reports that row's type.
                _heightType = table.RowDefinitions[position.Row].Type;
                return _heightType;
            }

            return WidthTypeEnum.Fit;
        }
    }
}
