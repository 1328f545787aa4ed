/*
 * Code-behind for a table cell that lets a user edit the cell's default text. It connects that
 * text box to the CellViewModel in its DataContext. Clicking the cell makes it the table's current
 * cell and the page's current element. Losing focus turns non-empty default text into a paragraph.
 * The view subscribes to the view model's RemoveSelectedText and InsertCopyText events on Loaded
 * and unsubscribes on Unloaded. Those events drive cut and paste edits on the text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// CellView.xaml 的交互逻辑
    /// </summary>
    public partial class CellView
    {
        public CellView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empty or null default text leaves the cell as it is; otherwise the view model builds a
        /// paragraph from the text.
        /// </summary>
        private void DefaultTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is CellViewModel cell)
            {
                if (string.IsNullOrEmpty(cell.DefaultTextValue))
                {
                    return;
                }
                cell.CreateParagraphForDefaultText(true);
            }
        }

        /// <summary>
        /// As a preview event this tunnels down before the text box inside the cell sees the click.
        /// Selection only happens when the cell's parent is a TableViewModel.
        /// </summary>
        private void CellView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is CellViewModel cell)
            {
                if (cell.Parent is TableViewModel table)
                {
                    table.CurrentCell = cell;
                    if (this.FindVisualParent<MainWindow>().DataContext is ReportTemplateDesignerPageViewModel vm)
                    {
                        vm.CurrentElement = cell;
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the selected span and leaves the caret where the span began. For example, in
        /// "abcdef" with "cd" selected at index 2, the result is "abef" with the caret at 2.
        /// </summary>
        private void OnRemoveSelectedText(object sender, EventArgs e)
        {
            if(String.IsNullOrEmpty(DefaultTextBox.SelectedText))
                return;
            var selectionIndex = DefaultTextBox.SelectionStart;
            var str = DefaultTextBox.Text;
            DefaultTextBox.Text = str.Remove(selectionIndex, DefaultTextBox.SelectedText.Length);
            DefaultTextBox.SelectionStart = selectionIndex;
        }
        /// <summary>
        /// The text to insert arrives as the event's sender. It replaces any selection, or is
        /// inserted at the caret, and the caret then moves past it. For example, in "abef" with the
        /// caret at 2, "XY" gives "abXYef" with the caret at 4.
        /// </summary>
        private void OnInsertCopyText(object sender, EventArgs e)
        {
            var selectionStart = DefaultTextBox.SelectionStart;
            if (selectionStart >= 0)
            {
                var copyText = sender as string;
                if (DefaultTextBox.SelectedText.Length > 0)
                {
                    var selectionIndex = selectionStart;
                    var temp = DefaultTextBox.Text.Remove(selectionIndex, DefaultTextBox.SelectedText.Length);
                    // SelectionStart is read before Text is reassigned, so it still equals
                    // selectionStart here.
                    DefaultTextBox.Text = temp.Insert(DefaultTextBox.SelectionStart, copyText);
                    DefaultTextBox.SelectionStart = selectionStart + copyText.Length;
                }
                else
                {
                    var temp = DefaultTextBox.Text;
                    DefaultTextBox.Text = temp.Insert(DefaultTextBox.SelectionStart, copyText);
                    DefaultTextBox.SelectionStart = selectionStart + copyText.Length;
                }
               
            }
        }

        /// <summary>
        /// Keeps the view model's SelectionText in step with the text box on every selection
        /// change.
        /// </summary>
        private void DefaultTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is CellViewModel cell)
            {
                cell.SelectionText = DefaultTextBox.SelectedText;
            }
        }

        /// <summary>
        /// Detaching on unload stops the view model's events from reaching a view that has left the
        /// tree. This only removes the handlers if DataContext is still the same cell that Loaded
        /// subscribed to.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is CellViewModel cell)
            {
                cell.RemoveSelectedText -= OnRemoveSelectedText;
                cell.InsertCopyText -= OnInsertCopyText;
            }
        }

        /// <summary>
        /// Handlers are attached here rather than in the constructor because DataContext is not yet
        /// set when the constructor runs.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is CellViewModel cell)
            {
                cell.RemoveSelectedText += OnRemoveSelectedText;
                cell.InsertCopyText += OnInsertCopyText;
            }
        }
    }
}
