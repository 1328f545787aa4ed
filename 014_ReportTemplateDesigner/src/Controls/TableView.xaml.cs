/*
 * Mirrors a GridViewModel's rows, columns and cells into a WPF Grid, and lets the user resize them
 * with transparent GridSplitters whose results are written back to the model. When the data
 * context changes, handlers on the old model are detached, the grid is rebuilt from scratch, and
 * later model events (cells, row and column definitions, row heights, column widths) patch the
 * grid in place. Model sizes are multiplied by 4/3 on the way into the grid and by 3/4 on the way
 * back. DragStart snapshots the element when a drag begins, and DragComplete, called when it ends,
 * pushes the before/after pair as one undo step. Both grid collections carry one extra trailing
 * definition after the model's, so a grid index equals the model index and ColumnDefinitions.Count
 * - 2 is the last model column.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;
using Alsaren.IUS.Common.Args;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.Managers;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.Controls
{
    public partial class TableView
    {
        private const double Tolerance = 1e-4;
        /// <summary>
        /// Minimum row height in grid units; it equals 18 model units times 4/3, the model minimum
        /// that OnDragCompleted assigns to fixed rows.
        /// </summary>
        private const double RowMinHeight = 24;
        /// <summary>
        /// Minimum column width in grid units, applied to every model column and used as the floor
        /// in all column drag clamping.
        /// </summary>
        private const double ColMinWidth = 28;
        /// <summary>
        /// Shared undo/redo stack that receives one operation per completed drag.
        /// </summary>
        private readonly UndoRedoManager _undoredoManager;
        /// <summary>
        /// Pending undo operation, created in DragStart and pushed and cleared in DragComplete; it
        /// stays null outside a drag when the data context is not a TableViewModel.
        /// </summary>
        private UndoRedoOperation _uodoredoOperation;
        /// <summary>
        /// Copy of the view model's IsAverageColumnWidth taken at drag start, so the mode cannot
        /// change halfway through a drag.
        /// </summary>
        private bool _isAverageColumn;
        /// <summary>
        /// Drag limits captured in OnColumnDragStarted and read in OnDragDelta: the largest left
        /// margin, the widest first column, and the widest the dragged column may grow while its
        /// right neighbour keeps ColMinWidth.
        /// </summary>
        private double _maxLeftMargin, _maxFirstCellWidth, _maxCurrenttCellWidth;

        public TableView()
        {
            // The grid itself is built later, in TableView_OnDataContextChanged, not here.
            InitializeComponent();
            _undoredoManager = UndoRedoManager.Instance;
        }

        /// <summary>
        /// Rebuilds the whole grid for a new GridViewModel; unsubscribing from the old model first
        /// keeps a replaced model from still patching this grid.
        /// </summary>
        private void TableView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is GridViewModel oldViewModel)
            {
                oldViewModel.CellsChanged -= OnCellsChanged;
                oldViewModel.CellsClear -= OnCellsClear;
                oldViewModel.RowDefinitionCollectionChanged -= OnRowDefinitionChanged;
                oldViewModel.RowHeightChanged -= OnRowHeightChanged;
                oldViewModel.ColumnDefinitionCollectionChanged -= OnColumnDefinitionChanged;
                oldViewModel.ColumnWidthChanged -= OnColumnWidthChanged;
            }

            if (e.NewValue is GridViewModel viewModel)
            {
                viewModel.CellsChanged += OnCellsChanged;
                viewModel.CellsClear += OnCellsClear;
                viewModel.RowDefinitionCollectionChanged += OnRowDefinitionChanged;
                viewModel.RowHeightChanged += OnRowHeightChanged;
                viewModel.ColumnDefinitionCollectionChanged += OnColumnDefinitionChanged;
                viewModel.ColumnWidthChanged += OnColumnWidthChanged;

                // Children and both definition collections are cleared so the rebuild starts from
                // an empty grid.
                Grid.Children.Clear();
                Grid.ColumnDefinitions.Clear();
                Grid.RowDefinitions.Clear();

                foreach (var r in viewModel.RowDefinitions)
                {
                    var row = new RowDefinition { DataContext = r };
                    // Auto rows size to their content but never shrink below the model height;
                    // fixed rows take the model height, and the model's own MinHeight becomes
                    // their floor.
                    if (r.Type == WidthTypeEnum.Auto)
                    {
                        row.Height = GridLength.Auto;
                        row.MinHeight = r.Height * 4D / 3;
                    }
                    else
                    {
                        row.Height = new GridLength(r.Height * 4D / 3);
                        row.MinHeight = r.MinHeight * 4D / 3;
                    }

                    Grid.RowDefinitions.Add(row);
                }
                // Trailing Auto row with no DataContext, kept last in RowDefinitions; the row
                // handlers remove it before inserting and append it again afterwards.
                var lastRow = new RowDefinition() { Height = GridLength.Auto };
                Grid.RowDefinitions.Add(lastRow);

                foreach (var c in viewModel.ColumnDefinitions)
                {
                    var col = new ColumnDefinition() { DataContext = c, MinWidth = ColMinWidth };
                    // A column whose model width is 0 or less keeps WPF's default star width and
                    // shares the leftover space until TableView_OnLoaded pins it to its rendered
                    // width.
                    if (c.Width > 0)
                    {
                        col.Width = new GridLength(c.Width * 4D / 3);
                    }

                    Grid.ColumnDefinitions.Add(col);
                }

                // Trailing zero-width column with no DataContext; it keeps ColumnDefinitions.Count
                // - 1 equal to the model column count and is skipped by the size write-back in
                // Grid_OnSizeChanged.
                var lastColumn = new ColumnDefinition() { Width = new GridLength(0) };
                Grid.ColumnDefinitions.Add(lastColumn);

                // Each cell gets a CellView placed on its span plus transparent 2-unit splitters
                // drawn above it at ZIndex 1: one along the bottom of its last row, one on the
                // right of its last column, and for column 0 also one on the left.
                foreach (var item in viewModel.Cells)
                {
                    var position = item.Key;
                    var cell = new CellView { DataContext = item.Value };
                    Grid.Children.Add(cell);
                    Grid.SetColumn(cell, position.Column);
                    Grid.SetRow(cell, position.Row);
                    Grid.SetColumnSpan(cell, position.ColumnSpan);
                    Grid.SetRowSpan(cell, position.RowSpan);
                    // The row splitter has no DragDelta handler, so the GridSplitter resizes the
                    // row itself; OnDragStarted and OnDragCompleted only pin the height before the
                    // drag and convert it back afterwards.
                    var row = new GridSplitter { Height = 2, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Bottom, Background = new SolidColorBrush(Colors.Transparent) };
                    row.DragStarted += OnDragStarted;
                    row.DragCompleted += OnDragCompleted;
                    Grid.Children.Add(row);
                    Panel.SetZIndex(row, 1);
                    Grid.SetColumn(row, position.Column);
                    Grid.SetRow(row, position.Row + position.RowSpan - 1);
                    Grid.SetColumnSpan(row, position.ColumnSpan);
                    Grid.SetRowSpan(row, 1);

                    // Only cells in the first column get a left splitter; dragging it moves the
                    // table's left margin, handled in OnDragDelta.
                    if (item.Key.Column == 0)
                    {
                        var leftColumn = new GridSplitter { Width = 2, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Stretch, Background = new SolidColorBrush(Colors.Transparent) };
                        leftColumn.DragDelta += OnDragDelta;
                        leftColumn.DragStarted += OnColumnDragStarted;
                        leftColumn.DragCompleted += OnColumnDragCompleted;
                        Grid.Children.Add(leftColumn);
                        Panel.SetZIndex(leftColumn, 1);
                        Grid.SetColumn(leftColumn, position.Column);
                        Grid.SetRow(leftColumn, position.Row);
                        Grid.SetColumnSpan(leftColumn, position.ColumnSpan);
                        Grid.SetRowSpan(leftColumn, position.RowSpan);
                    }

                    // Placed in the cell's last spanned column, so dragging it resizes the
                    // boundary between that column and the next.
                    var rightColumn = new GridSplitter { Width = 2, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Stretch, Background = new SolidColorBrush(Colors.Transparent) };
                    rightColumn.DragDelta += OnDragDelta;
                    rightColumn.DragStarted += OnColumnDragStarted;
                    rightColumn.DragCompleted += OnColumnDragCompleted;
                    Grid.Children.Add(rightColumn);
                    Panel.SetZIndex(rightColumn, 1);
                    Grid.SetColumn(rightColumn, position.Column + position.ColumnSpan - 1);
                    Grid.SetRow(rightColumn, position.Row);
                    Grid.SetColumnSpan(rightColumn, 1);
                    Grid.SetRowSpan(rightColumn, position.RowSpan);
                }
            }
        }

        /// <summary>
        /// Reapplies sizes for rows the model reports as changed, finding each grid row by the
        /// item's index in the model collection; this works because the trailing row always comes
        /// after the model rows.
        /// </summary>
        private void OnRowHeightChanged(object sender, CollectionChangedArgs<RTRowDefinition> e)
        {
            if (sender is GridViewModel viewModel)
            {
                var collection = viewModel.RowDefinitions;
                foreach (var item in e.AddedItems)
                {
                    var index = collection.IndexOf(item);
                    // A fixed row gets the scaled model height and RowMinHeight; an Auto row keeps
                    // at least its current rendered height, raised to the scaled model MinHeight
                    // when that is larger.
                    if (item.Type == WidthTypeEnum.Fixed)
                    {
                        Grid.RowDefinitions[index].Height = new GridLength(item.Height * 4D / 3);
                        Grid.RowDefinitions[index].MinHeight = RowMinHeight;
                    }
                    else
                    {
                        // MinHeight is read from ActualHeight before Height becomes Auto, so the
                        // row does not collapse to its content height.
                        Grid.RowDefinitions[index].MinHeight = Grid.RowDefinitions[index].ActualHeight;
                        Grid.RowDefinitions[index].Height = GridLength.Auto;
                        if (item.MinHeight * 4D / 3 > Grid.RowDefinitions[index].MinHeight)
                        {
                            Grid.RowDefinitions[index].MinHeight = item.MinHeight * 4D / 3;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes each changed model width into the grid column at the same index, scaled by 4/3;
        /// e.g. a model width of 75 becomes 100.
        /// </summary>
        private void OnColumnWidthChanged(object sender, CollectionChangedArgs<RTColumnDefinition> e)
        {
            if (sender is GridViewModel viewModel)
            {
                var collection = viewModel.ColumnDefinitions;
                foreach (var item in e.AddedItems)
                {
                    var index = collection.IndexOf(item);
                    Grid.ColumnDefinitions[index].Width = new GridLength(item.Width * 4D / 3);
                }
            }
        }

        /// <summary>
        /// Only the children (cells and splitters) are removed; row and column definitions stay
        /// until the definition events replace them.
        /// </summary>
        private void OnCellsClear(object sender, System.EventArgs e)
        {
            Grid.Children.Clear();
        }

        /// <summary>
        /// Starts an undo operation from a clone of the element taken before the drag changes
        /// anything, and records whether average-column mode is on; nothing happens unless the data
        /// context is a TableViewModel.
        /// </summary>
        private void DragStart()
        {
            if (DataContext is TableViewModel viewModel)
            {
                _uodoredoOperation = CreateUpdateElementUndoRedo(viewModel.Element);
                _isAverageColumn = viewModel.IsAverageColumnWidth;
            }
        }

        /// <summary>
        /// Completes the pending operation with a clone of the element as it is now and pushes it;
        /// the field is cleared in every case so the next drag starts fresh.
        /// </summary>
        private void DragComplete()
        {
            if (DataContext is TableViewModel viewModel)
            {
                if (_uodoredoOperation != null)
                {
                    _uodoredoOperation.NewValue = CreateUndoReDoValue(viewModel.Element.Clone());
                    _undoredoManager.AddUndoStack(_uodoredoOperation);
                }
            }

            _uodoredoOperation = null;
        }

        /// <summary>
        /// Writes the final column widths back to the model at 3/4 scale, taken from the averaged
        /// Width values in average mode and from the rendered widths otherwise; the trailing column
        /// is included in the list.
        /// </summary>
        private void OnColumnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (DataContext is TableViewModel viewModel)
            {
                var list = new List<double>();
                if (_isAverageColumn)
                {
                    AverageColumnWidth();
                    foreach (ColumnDefinition item in Grid.ColumnDefinitions)
                    {
                        list.Add(item.Width.Value * 3 / 4);
                    }
                }
                else
                {
                    foreach (ColumnDefinition item in Grid.ColumnDefinitions)
                    {
                        list.Add(item.ActualWidth * 3 / 4);
                    }
                }

                viewModel.UpdateColWidth(list);

                var gridSplitter = sender as GridSplitter;
                // In average mode, a splitter sitting in any column before the last model column
                // returns here without calling DragComplete, so no undo step is pushed and
                // _maxLeftMargin keeps its value.
                if (gridSplitter != null && Grid.GetColumn(gridSplitter) < viewModel.ColumnDefinitions.Count - 1 && _isAverageColumn)
                {
                    return;
                }

                DragComplete();
                _maxLeftMargin = 0;
            }
        }

        /// <summary>
        /// Spreads the total column width evenly over the model columns, capped at GetSizeMaxWidth.
        /// Example: widths 100, 150, 50 plus the trailing 0 sum to 300; with a cap of 400 the total
        /// stays 300, divided by 3 gives 100 per column, and the trailing column is left untouched.
        /// </summary>
        private void AverageColumnWidth()
        {
            var width = Grid.ColumnDefinitions.Sum(a => a.Width.Value);
            var size = GetSizeMaxWidth();
            width = System.Math.Min(width, size);
            // Count - 1 excludes the trailing column; the fallback of 1 keeps the division from
            // being by zero.
            var colWidth = Grid.ColumnDefinitions.Count > 1 ? Grid.ColumnDefinitions.Count - 1 : 1;
            var averageWidth = width / colWidth;
            for (var i = 0; i < Grid.ColumnDefinitions.Count - 1; i++)
            {
                Grid.ColumnDefinitions[i].Width = new GridLength(averageWidth);
            }
        }

        /// <summary>
        /// Opens the undo operation and captures the limits that OnDragDelta clamps against for the
        /// rest of this drag.
        /// </summary>
        private void OnColumnDragStarted(object sender, DragStartedEventArgs e)
        {
            DragStart();

            var gridSplitter = sender as GridSplitter;
            if (gridSplitter != null)
            {
                var index = Grid.GetColumn(gridSplitter);
                // Not done for the last model column, which has no model neighbour. Example:
                // widths 100 and 50 give a maximum of 100 + 50 - 28 = 122 for the dragged column.
                if (index < Grid.ColumnDefinitions.Count - 2)
                {
                    _maxCurrenttCellWidth = Grid.ColumnDefinitions[index].Width.Value + Grid.ColumnDefinitions[index + 1].Width.Value - ColMinWidth;
                }

                // For the left splitter, the first column may widen by at most the current left
                // margin, which is the point where the margin reaches 0.
                if (index == 0 && gridSplitter.HorizontalAlignment == HorizontalAlignment.Left)
                {
                    _maxLeftMargin = GetMaxLeftMargin();
                    _maxFirstCellWidth = Margin.Left + Grid.ColumnDefinitions[0].Width.Value;
                }
            }
        }

        /// <summary>
        /// Largest left margin allowed while dragging the left edge. With one model column it is
        /// the available width minus ColMinWidth; otherwise it is reached when the first column
        /// shrinks to ColMinWidth, e.g. width 100 and margin 10 give 100 - 28 + 10 = 82.
        /// </summary>
        private double GetMaxLeftMargin()
        {
            var colCount = Grid.ColumnDefinitions.Count - 1;
            if (colCount == 1)
            {
                return GetSizeMaxWidth() - ColMinWidth;
            }

            return Grid.ColumnDefinitions[0].Width.Value - ColMinWidth + Margin.Left;
        }

        /// <summary>
        /// Ends a row drag: the row becomes Auto with its dragged height as the floor, and the
        /// model row is updated to match.
        /// </summary>
        private void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            DragComplete();

            // The row splitter sits in the cell's last row, so this is the row that was resized.
            var rowIndex = Grid.GetRow(sender as GridSplitter);
            var row = Grid.RowDefinitions[rowIndex];
            row.MinHeight = row.ActualHeight;
            row.Height = GridLength.Auto;
            if (DataContext is GridViewModel viewModel)
            {
                var rtRowdef = viewModel.RowDefinitions[rowIndex];
                // A fixed row gets model MinHeight 18 (24 grid units, RowMinHeight) and is pinned
                // again to the dragged height; an Auto row keeps Auto with the dragged height as
                // MinHeight and stores that height in the model.
                if (rtRowdef.Type == WidthTypeEnum.Fixed)
                {
                    rtRowdef.MinHeight = 18;
                    rtRowdef.Height = row.ActualHeight * 3 / 4D;
                    row.Height = new GridLength(row.ActualHeight);
                    row.MinHeight = rtRowdef.MinHeight * 4D / 3;
                }
                else
                {
                    rtRowdef.Height = row.ActualHeight * 3 / 4D;
                }
            }
        }

        /// <summary>
        /// Pins the row to its current rendered height so the splitter resizes a fixed value, and
        /// sets the floor it cannot be dragged below.
        /// </summary>
        private void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            DragStart();
            var rowIndex = Grid.GetRow(sender as GridSplitter);
            var row = Grid.RowDefinitions[rowIndex];
            if (DataContext is GridViewModel viewModel)
            {
                var rtRowdef = viewModel.RowDefinitions[rowIndex];
                if (rtRowdef.Type == WidthTypeEnum.Auto)
                {
                    row.MinHeight = rtRowdef.MinHeight * 4D / 3;
                }
                else
                {
                    row.MinHeight = RowMinHeight;
                }
            }

            row.Height = new GridLength(row.ActualHeight);
        }

        /// <summary>
        /// Returns true when the column sits at its minimum, between ColMinWidth and ColMinWidth +
        /// 0.01; OnDragDelta uses this to cancel drags that would shrink it further.
        /// </summary>
        private bool GridSplitterDragEnable(ColumnDefinition col)
        {
            var width = col.Width.Value;
            return width >= ColMinWidth && width <= ColMinWidth + 0.01;
        }

        /// <summary>
        /// Clamps column splitter drags to the room available; it does nothing unless the table has
        /// a StackPanel ancestor, whose width bounds the rightmost edge.
        /// </summary>
        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            var stackPanel = UIHelper.FindVisualParent<StackPanel>(this);
            if (stackPanel == null)
            {
                return;
            }

            if (sender is GridSplitter gridSplitter)
            {
                var nIndex = Grid.GetColumn(gridSplitter);

                // right
                if (nIndex == Grid.ColumnDefinitions.Count - 2 && gridSplitter.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    if (stackPanel.ActualWidth > Grid.ActualWidth)
                    {
                        if (stackPanel.ActualWidth - Grid.ActualWidth - e.HorizontalChange - 2 - Margin.Left < 0)
                        {
                            gridSplitter.CancelDrag();
                            e.Handled = true;
                            var cd = Grid.ColumnDefinitions[nIndex];
                            if (!_isAverageColumn)
                            {
                                cd.Width = new GridLength(cd.ActualWidth);
                            }
                        }
                    }
                    else
                    {
                        if (Grid.ActualWidth - stackPanel.ActualWidth - e.HorizontalChange - 2 - Margin.Left <= 0)
                        {
                            gridSplitter.CancelDrag();
                            e.Handled = true;
                            if (!_isAverageColumn)
                            {
                                var cd = Grid.ColumnDefinitions[nIndex];
                                cd.Width = new GridLength(cd.ActualWidth);
                            }
                        }
                    }
                }
                else
                {
                    var curColDefinition = Grid.ColumnDefinitions[nIndex];
                    var nextColDefinition = Grid.ColumnDefinitions[nIndex + 1];

                    // left
                    if (nIndex == 0 && gridSplitter.HorizontalAlignment == HorizontalAlignment.Left)
                    {
                        var maxWidth = System.Math.Max(curColDefinition.ActualWidth - e.HorizontalChange, curColDefinition.MinWidth);
                        maxWidth = System.Math.Min(maxWidth, _maxFirstCellWidth);
                        curColDefinition.Width = new GridLength(maxWidth);
                        // When widening, any excess of the total width over the available width is
                        // taken back from the first column, down to ColMinWidth; GetSizeMaxWidth
                        // returning 0 disables this check.
                        if (e.HorizontalChange < 0)
                        {
                            var maxSize = GetSizeMaxWidth();
                            var totalWidth = Grid.ColumnDefinitions.Sum(a => a.Width.Value);
                            if (maxSize > 0 && totalWidth > maxSize)
                            {
                                var width = System.Math.Max(curColDefinition.Width.Value - totalWidth + maxSize, ColMinWidth);
                                curColDefinition.Width = new GridLength(width);
                            }
                        }

                        if (DataContext is TableViewModel viewModel)
                        {
                            // The table's left margin moves with the drag, clamped to between 0
                            // and _maxLeftMargin, and is written to the model at 3/4 scale
                            // together with the other three margins.
                            var maxLeft = Margin.Left + e.HorizontalChange;
                            if (maxLeft < 0)
                            {
                                maxLeft = 0;
                            }

                            if (maxLeft > _maxLeftMargin)
                            {
                                maxLeft = _maxLeftMargin;
                            }

                            viewModel.TableMargin = new RTThickness(maxLeft * 3 / 4D, Margin.Top * 3 / 4D, Margin.Right * 3 / 4D, Margin.Bottom * 3 / 4D);
                        }
                    }
                    else
                    {
                        // Interior boundary: dragging right against a next column already at its
                        // minimum cancels the drag and sets the current column to its precomputed
                        // maximum, and dragging left against a current column at its minimum
                        // cancels and pins both columns.
                        if (e.HorizontalChange > 0 && GridSplitterDragEnable(nextColDefinition))
                        {
                            gridSplitter.CancelDrag();
                            e.Handled = true;
                            nextColDefinition.Width = new GridLength(nextColDefinition.ActualWidth);
                            curColDefinition.Width = new GridLength(_maxCurrenttCellWidth);
                            return;
                        }

                        if (e.HorizontalChange < 0 && GridSplitterDragEnable(curColDefinition))
                        {
                            gridSplitter.CancelDrag();
                            e.Handled = true;
                            nextColDefinition.Width = new GridLength(nextColDefinition.ActualWidth);
                            curColDefinition.Width = new GridLength(curColDefinition.ActualWidth);
                            return;
                        }

                        // The next column absorbs the opposite of the change, e.g. width 80 and a
                        // drag of +10 give 70, never below its MinWidth.
                        var width = System.Math.Max(nextColDefinition.ActualWidth - e.HorizontalChange, nextColDefinition.MinWidth);
                        nextColDefinition.Width = new GridLength(width);

                        // When growing, any overflow of the total width beyond the available width
                        // is taken back from the current column, down to ColMinWidth.
                        if (e.HorizontalChange > 0)
                        {
                            var size = GetSizeMaxWidth();
                            var totalWidth = Grid.ColumnDefinitions.Sum(a => a.Width.Value);
                            if (size > 0 && totalWidth > size)
                            {
                                var sizse = System.Math.Max(curColDefinition.Width.Value - totalWidth + size, ColMinWidth);
                                curColDefinition.Width = new GridLength(sizse);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Available width for the table in grid units, less 4. Directly on the document it is the
        /// page width minus left and right padding, e.g. (600 - 50 - 50) * 4/3 - 4 ≈ 662.67; inside
        /// a cell it is the scaled sum of the widths of the columns that cell spans. Any other case
        /// returns 0, which callers treat as no limit.
        /// </summary>
        private double GetSizeMaxWidth()
        {
            if (DataContext is GridViewModel viewModel)
            {
                var grid = viewModel.Element;
                if (grid.Parent is ReportTemplateDocument)
                {
                    var designElement = grid.GetReportTemplateDocument();
                    if (designElement != null)
                    {
                        return (designElement.PageSize.Width - designElement.PagePadding.Left - designElement.PagePadding.Right) * 4D / 3 - 4;
                    }
                }
                else
                {
                    var parent = grid.Parent;
                    if (parent is RTCell rtCell)
                    {
                        var rtGrid = rtCell.Parent as RTTable;
                        // The enclosing cell's position is found by matching its Id among the
                        // parent table's cells.
                        var cell = rtGrid.Cells.FirstOrDefault(a => a.Value.Id == rtCell.Id).Key;
                        if (cell != null)
                        {
                            double width = 0;
                            for (var i = cell.Column; i < cell.Column + cell.ColumnSpan; i++)
                            {
                                width += rtGrid.ColumnDefinitions[i].Width * 4D / 3;
                            }

                            return width - 4;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Applies a model column change to the grid: removed definitions are handled according to
        /// the grid's delete and merge flags, the trailing column is dropped, the added definitions
        /// are inserted at their model indices, and the trailing column is appended again.
        /// </summary>
        private void OnColumnDefinitionChanged(object sender, CollectionChangedArgs<RTColumnDefinition> e)
        {
            if (sender is GridViewModel viewModel)
            {
                var collection = viewModel.ColumnDefinitions;
                if (e.RemovedItems.Count() > 0)
                {
                    // When IsMergeCell is true the method returns before touching the grid,
                    // including the trailing column.
                    if (viewModel.Grid.IsMergeCell != null)
                    {
                        if (viewModel.Grid.IsMergeCell.Value)
                        {
                            return;
                        }
                    }

                    // Delete mode removes just the single column at DeleteColumnIndex, and only
                    // when that index is not negative.
                    if (viewModel.Grid.IsDelete)
                    {
                        if (viewModel.Grid.DeleteColumnIndex >= 0)
                        {
                            Grid.ColumnDefinitions.RemoveAt(viewModel.Grid.DeleteColumnIndex);
                        }
                    }
                    else
                    {
                        // When IsMergeCell is false the merged range is removed and its width is
                        // added to the column before it. Example: widths 100, 80, 60 with start 1
                        // and end 2 leave one column of 100 + 80 + 60 = 240.
                        if (viewModel.Grid.IsMergeCell != null)
                        {
                            if (!viewModel.Grid.IsMergeCell.Value)
                            {
                                var mergeStartColumnIndex = viewModel.Grid.MergeDeleteStartColumnIndex;
                                var mergeEndCellIndex = viewModel.Grid.MergeDeleteEndColumnIndex;
                                var mergeStartNextCellIndex = mergeStartColumnIndex - 1;
                                double mergeCount = 0;
                                for (var i = mergeStartColumnIndex; i <= mergeEndCellIndex; i++)
                                {
                                    mergeCount += Grid.ColumnDefinitions[i].Width.Value;
                                }

                                Grid.ColumnDefinitions.RemoveRange(mergeStartColumnIndex, mergeEndCellIndex - mergeStartColumnIndex + 1);
                                Grid.ColumnDefinitions[mergeStartNextCellIndex].Width = new GridLength(Grid.ColumnDefinitions[mergeStartNextCellIndex].Width.Value + mergeCount);
                            }
                            else
                            {
                                // Removes every column except the trailing one, which is removed
                                // just below.
                                Grid.ColumnDefinitions.RemoveRange(0, Grid.ColumnDefinitions.Count - 1);
                            }
                        }
                        else
                        {
                            Grid.ColumnDefinitions.RemoveRange(0, Grid.ColumnDefinitions.Count - 1);
                        }
                    }
                }

                // The trailing column is removed so that model indices line up with grid indices
                // while inserting.
                Grid.ColumnDefinitions.RemoveAt(Grid.ColumnDefinitions.Count - 1);

                // Inserting a single column: every column wider than calcWidth gives up the scaled
                // DivideWidth to make room for the new column.
                if (e.AddedItems.ToList().Count == 1 && viewModel.Grid.IsInsertColumn)
                {
                    var newCellW = viewModel.Grid.DivideWidth * 4D / 3;
                    if (newCellW > 0)
                    {
                        var calcWidth = 13.333433333333334;
                        foreach (var cc in Grid.ColumnDefinitions.Where(a => a.Width.Value > calcWidth).ToList())
                        {
                            var newW = cc.Width.Value - newCellW;
                            cc.Width = new GridLength(newW);
                        }
                    }
                }

                for (var i = 0; i < e.AddedItems.ToList().Count; i++)
                {
                    var newItem = e.AddedItems.ToList()[i];
                    var index = collection.IndexOf(newItem);
                    // For the first added item, unless in insert mode, the column before it is
                    // also set to the new item's width.
                    if (i == 0 && index >= 1 && !viewModel.Grid.IsInsertColumn)
                    {
                        Grid.ColumnDefinitions[index - 1].Width = new GridLength(newItem.Width * 4D / 3);
                    }

                    Grid.ColumnDefinitions.Insert(
                        index,
                        new ColumnDefinition()
                        {
                            Width = new GridLength(newItem.Width * 4D / 3),
                            MinWidth = ColMinWidth,
                            DataContext = newItem
                        });
                }

                var lastColumn = new ColumnDefinition() { Width = new GridLength(0) };
                Grid.ColumnDefinitions.Add(lastColumn);
            }
        }

        /// <summary>
        /// Same pattern as OnColumnDefinitionChanged for rows: removed rows are dropped either
        /// singly in delete mode or all at once, then the new rows are inserted as Auto with the
        /// scaled model height as their minimum, and the trailing row is re-added.
        /// </summary>
        private void OnRowDefinitionChanged(object sender, CollectionChangedArgs<RTRowDefinition> e)
        {
            if (sender is GridViewModel viewModel)
            {
                if (e.RemovedItems.Count() > 0)
                {
                    if (viewModel.Grid.IsDelete)
                    {
                        if (viewModel.Grid.DeleteRowIndex >= 0)
                        {
                            Grid.RowDefinitions.RemoveAt(viewModel.Grid.DeleteRowIndex);
                        }
                    }
                    else
                    {
                        // Removes all rows except the trailing one, which is removed right after.
                        Grid.RowDefinitions.RemoveRange(0, Grid.RowDefinitions.Count - 1);
                    }
                }

                Grid.RowDefinitions.RemoveAt(Grid.RowDefinitions.Count - 1);
                var collection = viewModel.RowDefinitions;
                foreach (var item in e.AddedItems)
                {
                    var index = collection.IndexOf(item);
                    Grid.RowDefinitions.Insert(
                        index,
                        new RowDefinition()
                        {
                            DataContext = item,
                            Height = GridLength.Auto,
                            MinHeight = item.Height * 4D / 3
                        });
                }

                var lastRow = new RowDefinition { Height = GridLength.Auto };
                Grid.RowDefinitions.Add(lastRow);
            }
        }

        /// <summary>
        /// Removes the CellView and splitters of each deleted cell, then creates a view and
        /// splitters for each added cell in the same layout used when the grid is built.
        /// </summary>
        private void OnCellsChanged(object sender, CollectionChangedArgs<KeyValuePair<CellPostion, CellViewModel>> e)
        {
            foreach (var removedItem in e.RemovedItems)
            {
                // Cells are matched by the Id of their view model, not by position.
                var cell = Grid.Children.OfType<CellView>().FirstOrDefault(c => ((IElementViewModel)c.DataContext).Id == removedItem.Value.Id);
                if (cell != null)
                {
                    var position = removedItem.Key;
                    // Only splitters whose column and row both equal the removed cell's position
                    // are taken out, and their handlers are detached first.
                    var splitters = Grid.Children.OfType<GridSplitter>().Where(s => Grid.GetColumn(s) == position.Column && Grid.GetRow(s) == position.Row).ToList();
                    foreach (var splitter in splitters)
                    {
                        splitter.DragDelta -= OnDragDelta;
                        splitter.DragCompleted -= OnDragCompleted;
                        splitter.DragStarted -= OnDragStarted;
                        Grid.Children.Remove(splitter);
                    }

                    Grid.Children.Remove(cell);
                }
            }

            foreach (var item in e.AddedItems)
            {
                var cell = new CellView { DataContext = item.Value };
                Grid.Children.Add(cell);
                Grid.SetColumn(cell, item.Key.Column);
                Grid.SetRow(cell, item.Key.Row);
                Grid.SetColumnSpan(cell, item.Key.ColumnSpan);
                Grid.SetRowSpan(cell, item.Key.RowSpan);
                var row = new GridSplitter { Height = 2, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Bottom, Background = new SolidColorBrush(Colors.Transparent) };
                row.DragStarted += OnDragStarted;
                row.DragCompleted += OnDragCompleted;
                Grid.Children.Add(row);
                Panel.SetZIndex(row, 1);
                Grid.SetColumn(row, item.Key.Column);
                Grid.SetColumnSpan(row, item.Key.ColumnSpan);
                Grid.SetRow(row, item.Key.Row + item.Key.RowSpan - 1);

                if (item.Key.Column == 0)
                {
                    var leftColumn = new GridSplitter { Width = 2, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Stretch, Background = new SolidColorBrush(Colors.Transparent) };
                    leftColumn.DragDelta += OnDragDelta;
                    leftColumn.DragStarted += OnColumnDragStarted;
                    leftColumn.DragCompleted += OnColumnDragCompleted;
                    Grid.Children.Add(leftColumn);
                    Panel.SetZIndex(leftColumn, 1);
                    Grid.SetColumn(leftColumn, item.Key.Column);
                    Grid.SetRow(leftColumn, item.Key.Row);
                    Grid.SetRowSpan(leftColumn, item.Key.RowSpan);
                    // The column's MinWidth is set again because this column definition may have
                    // been created by the definition handlers.
                    Grid.ColumnDefinitions[item.Key.Column].MinWidth = ColMinWidth;
                }

                var rightColumn = new GridSplitter { Width = 2, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Stretch, Background = new SolidColorBrush(Colors.Transparent) };
                rightColumn.DragDelta += OnDragDelta;
                rightColumn.DragStarted += OnColumnDragStarted;
                rightColumn.DragCompleted += OnColumnDragCompleted;
                Grid.Children.Add(rightColumn);
                Panel.SetZIndex(rightColumn, 1);
                Grid.SetColumn(rightColumn, item.Key.Column + item.Key.ColumnSpan - 1);
                Grid.SetRow(rightColumn, item.Key.Row);
                Grid.SetRowSpan(rightColumn, item.Key.RowSpan);
                Grid.ColumnDefinitions[item.Key.Column].MinWidth = ColMinWidth;
            }
        }

        /// <summary>
        /// Makes this table the designer's current element and gives it keyboard focus; nothing
        /// happens unless the data context is a TableViewModel and the main window's data context
        /// is the designer page model.
        /// </summary>
        private void OnSelectClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is TableViewModel tableViewModel)
            {
                var mainWindow = UIHelper.FindVisualParent<MainWindow>(this);
                var viewModel = mainWindow.DataContext as ReportTemplateDesignerPageViewModel;
                if (viewModel != null)
                {
                    viewModel.CurrentElement = tableViewModel;
                    Focus();
                }
            }
        }

        /// <summary>
        /// Once the grid is loaded, every resize writes the rendered size of each row and column
        /// back to its model definition at 3/4 scale; trailing definitions have no DataContext and
        /// are skipped.
        /// </summary>
        private void Grid_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!Grid.IsLoaded)
            {
                return;
            }

            foreach (RowDefinition row in Grid.RowDefinitions)
            {
                if (row.DataContext is RTRowDefinition rtRowDefinition)
                {
                    rtRowDefinition.Height = row.ActualHeight * 3 / 4;
                }
            }

            foreach (ColumnDefinition column in Grid.ColumnDefinitions)
            {
                if (column.DataContext is RTColumnDefinition rtColumnDefinition)
                {
                    rtColumnDefinition.Width = column.ActualWidth * 3 / 4;
                }
            }
        }

        /// <summary>
        /// Turns each column that has a rendered width into a fixed width, such as star columns
        /// left by the build, and stores that width in the model at 3/4 scale.
        /// </summary>
        private void TableView_OnLoaded(object sender, RoutedEventArgs e)
        {
            foreach (ColumnDefinition column in Grid.ColumnDefinitions)
            {
                if (column.ActualWidth > 0)
                {
                    column.Width = new GridLength(column.ActualWidth);
                    if (column.DataContext is RTColumnDefinition rtColumnDefinition)
                    {
                        rtColumnDefinition.Width = column.ActualWidth * 3 / 4;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the element and its Index as the one entry of an undo value.
        /// </summary>
        protected List<UndoRedoElement> CreateUndoReDoValue(IElement element)
        {
            return new List<UndoRedoElement> { new UndoRedoElement(element, element.Index) };
        }

        /// <summary>
        /// The original value holds a clone, so later edits to the live element, kept as
        /// RefrenceElement, leave the snapshot unchanged.
        /// </summary>
        protected UndoRedoOperation CreateUpdateElementUndoRedo(IElement element)
        {
            return new UndoRedoOperation { OriginalValue = CreateUndoReDoValue(element.Clone()), RefrenceElement = element };
        }
    }
}
