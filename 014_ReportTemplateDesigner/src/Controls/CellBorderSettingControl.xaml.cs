/*
 * Handles clicks on the per-side border controls of a cell's border settings, turning one side of
 * the edited cell off or on in the chosen style. A click walks up the visual tree to the nearest
 * GroupBox, whose DataContext holds the chosen brush, style and thickness and the cell being
 * edited. That choice is compared with the clicked side's BorderViewModel. The side is then either
 * cleared, or restyled while the adjacent cell's facing side is cleared. The cell's parent element
 * is cloned before the change and again after it, and both copies go into one UndoRedoOperation on
 * the shared UndoRedoManager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Managers;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// CellBorderSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class CellBorderSettingControl
    {
        /// <summary>
        /// Taken from the UndoRedoManager singleton in the constructor, so every instance of this
        /// control pushes onto the same undo stack.
        /// </summary>
        readonly UndoRedoManager _undoredoManager;

        public CellBorderSettingControl()
        {
            InitializeComponent();
            _undoredoManager = UndoRedoManager.Instance;
        }

        /// <summary>
        /// Thicknesses are doubles, so they count as equal when they differ by less than this
        /// amount; for example 1.0 and 1.00005 match.
        /// </summary>
        private const double Tolerance = 0.0001;
        /// <summary>
        /// Clicking one side of a cell either clears that side or stamps the current style onto it,
        /// and records the whole table as one undo step.
        /// </summary>
        private void OnBorderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is BorderSettingControl borderSettingControl)
            {
                if (borderSettingControl.DataContext is BorderViewModel borderViewModel)
                {
                    // Without a GroupBox ancestor, or without a BorderElementSettingViewModel on
                    // it, the click is ignored and nothing is pushed to the undo stack.
                    var parent = this.FindVisualParent<System.Windows.Controls.GroupBox>();
                    if (parent != null)
                    {
                        if (parent.DataContext is BorderElementSettingViewModel buBorderElementSettingViewModel)
                        {
                            var cell = buBorderElementSettingViewModel.ElementViewModel as CellViewModel;
                            // Snapshot of the whole table, cloned before any change, so undo
                            // restores the earlier borders of this cell and of the neighbour whose
                            // facing border is cleared below.
                            var undoStackValue = CreateUpdateElementUndoRedo((IElement)cell.Element.Parent);
                            // The border view models already show the change; the table is not
                            // rebuilt for it.
                            undoStackValue.IsShown = true;
                            // This is a toggle. If the side already has the chosen brush, style
                            // and thickness, or the chosen style is None, the side is switched
                            // off. For example, choosing solid 1.0 and clicking a side that is
                            // already solid 1.0 clears it, and a second click restores it.
                            if ((buBorderElementSettingViewModel.BorderBrush.Equals(borderViewModel.BorderBrush) &&
                                 buBorderElementSettingViewModel.BorderStyle == borderViewModel.BorderStyle &&
                                 System.Math.Abs(
                                                 buBorderElementSettingViewModel.Thickness -
                                                 borderViewModel.Thickness) < Tolerance) ||
                                buBorderElementSettingViewModel.BorderStyle == RTBorderStyle.None)
                            {
                                // Only the style changes here; the side keeps its thickness and
                                // brush, and no neighbouring cell is touched.
                                borderViewModel.BorderStyle = RTBorderStyle.None;
                            }
                            else
                            {
                                borderViewModel.BorderStyle = buBorderElementSettingViewModel.BorderStyle;
                                borderViewModel.Thickness = buBorderElementSettingViewModel.Thickness;
                                borderViewModel.BorderBrush = buBorderElementSettingViewModel.BorderBrush;

                                // The grid keys cells by position, so the key whose value has this
                                // cell's Id supplies the row and column used to find neighbours.
                                var grid = cell.Parent as GridViewModel;
                                var target = grid.Cells.ToList()
                                    .FirstOrDefault(s => s.Value.Id == cell.Id);
                                // FirstOrDefault on key/value pairs yields a default pair when no
                                // cell matches, so a null Key means the cell is not in the grid.
                                // The method returns before the undo step is built, although the
                                // side has already been restyled.
                                if (target.Key == null)
                                    return;
                                var targetRow = target.Key.Row;
                                var targetCol = target.Key.Column;
                                // The neighbour across the clicked edge has its facing side set to
                                // None with thickness 0, so the shared edge is carried only by
                                // this cell's side. For example, clicking Left on the cell at row
                                // 2, column 3 clears the RightBorder of row 2, column 2.
                                switch (borderSettingControl.BorderPosition)
                                {
                                    case BorderPosition.Left:
                                        targetCol--;
                                        var leftCell = grid.Cells.ToList()
                                            .FirstOrDefault(s =>
                                                                s.Key.Row == targetRow && s.Key.Column == targetCol);
                                        // At the grid's edge no cell matches the shifted position,
                                        // so Value is null and the null-conditional check skips
                                        // the clear.
                                        if (leftCell.Value?.RightBorder != null)
                                        {
                                            leftCell.Value.RightBorder.BorderStyle = RTBorderStyle.None;
                                            leftCell.Value.RightBorder.Thickness = 0;
                                        }

                                        break;
                                    case BorderPosition.Right:
                                        targetCol++;
                                        var rightCell = grid.Cells.ToList()
                                            .FirstOrDefault(s =>
                                                                s.Key.Row == targetRow && s.Key.Column == targetCol);
                                        if (rightCell.Value?.LeftBorder != null)
                                        {
                                            rightCell.Value.LeftBorder.BorderStyle = RTBorderStyle.None;
                                            rightCell.Value.LeftBorder.Thickness = 0;
                                        }

                                        break;
                                    // Rows count downward, so the cell below is at row + 1 and its
                                    // TopBorder faces this cell's bottom edge.
                                    case BorderPosition.Bottom:
                                        targetRow++;
                                        var bottomCell = grid.Cells.ToList()
                                            .FirstOrDefault(s =>
                                                                s.Key.Row == targetRow && s.Key.Column == targetCol);
                                        if (bottomCell.Value?.TopBorder != null)
                                        {
                                            bottomCell.Value.TopBorder.BorderStyle = RTBorderStyle.None;
                                            bottomCell.Value.TopBorder.Thickness = 0;
                                        }

                                        break;
                                    case BorderPosition.Top:
                                        targetRow--;
                                        var topCell = grid.Cells.ToList()
                                            .FirstOrDefault(s =>
                                                                s.Key.Row == targetRow && s.Key.Column == targetCol);
                                        if (topCell.Value?.BottomBorder != null)
                                        {
                                            topCell.Value.BottomBorder.BorderStyle = RTBorderStyle.None;
                                            topCell.Value.BottomBorder.Thickness = 0;
                                        }

                                        break;
                                }
                            }

                            // The new value is a clone, so later edits to the table do not alter
                            // this undo entry.
                            undoStackValue.NewValue = CreateUndoReDoValue(((IElement)cell.Element.Parent).Clone());

                            // Pushed only after NewValue is set, so the entry carries both the
                            // state before and the state after the click.
                            _undoredoManager.AddUndoStack(undoStackValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps one element and its Index in a single-item list, which is the form both undo
        /// values take here. The element must also implement IReportElement, or the cast throws.
        /// </summary>
        protected List<UndoRedoElement> CreateUndoReDoValue(IElement element)
        {
            return new List<UndoRedoElement> { new UndoRedoElement((IReportElement)element, element.Index) };
        }

        /// <summary>
        /// The live element is kept as RefrenceElement, while OriginalValue holds a clone. That
        /// way, changes made to the live element after this call do not reach the stored original.
        /// </summary>
        protected UndoRedoOperation CreateUpdateElementUndoRedo(IElement element)
        {
            return new UndoRedoOperation
                   {
                       OriginalValue = CreateUndoReDoValue(element.Clone()),
                       RefrenceElement = (IReportElement)element
                   };
        }
    }
}
