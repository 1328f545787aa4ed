using ReportTemplateDesigner.ViewModel;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;

namespace ReportTemplateDesigner.Views
{
    public partial class CustomizeTranslationWindow : BaseWindow
    {
        public CustomizeTranslationWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }

        private void OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var viewModel = (CustomizeTranslationViewModel)DataContext;
            // Each call acts only when the column header matches its name, so at most one of the
            // two replaces the generated column.
            OnAutoGeneratingColumn(e, CustomizeTranslationViewModel.CommentColumnName, sender, viewModel.AddCommentCommand);
            OnAutoGeneratingColumn(e, CustomizeTranslationViewModel.CommentReportColumnName, sender, viewModel.AddReportCommentCommand);
        }

        private static void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e, string asComment, object sender, ButtonCommand command)
        {
            if ((string)e.Column.Header != asComment)
            {
                return;
            }
            e.Cancel = true;
            var dataGrid = (DataGrid)sender;
            var column = new DataGridCheckBoxColumn
            {
                Binding = new System.Windows.Data.Binding(asComment),
                Header = new StackPanel
                {
                    Children =
                    {
                        new TextBlock {Text = asComment},
                        new Button {Content = TranslateHelper.Translate("Add"), Command = command}
                    }
                }

            };
            dataGrid.Columns.Add(column);
        }

        private void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Cancelled edits need no handling.
            if (e.EditAction != DataGridEditAction.Commit)
            {
                return;
            }
            var grid = (DataGrid)sender;
            if (e.Column.Header.ToString() != CustomizeTranslationViewModel.KeyColumnName)
            {
                //Renable event handler when the DataGrid finish updating the row. 
                grid.CellEditEnding -= OnCellEditEnding;
                // Committing the row raises CellEditEnding again for this grid, so the handler is
                // detached around the call.
                grid.CommitEdit(DataGridEditingUnit.Row, true);
                grid.CellEditEnding += OnCellEditEnding;
                return;
            }

            var viewModel = (CustomizeTranslationViewModel)DataContext;
            var textBox = (TextBox)e.EditingElement;
            var rowView = (DataRowView)e.Row.DataContext;
            // If ChangeKey returns false, only the key cell's edit is cancelled and its previous
            // value stays.
            if (!viewModel.ChangeKey(rowView.Row, textBox.Text))
            {
                grid.CancelEdit(DataGridEditingUnit.Cell);
            }
        }

        /// <summary>
        /// Begins editing on every current-cell change, so moving to a cell opens it for editing.
        /// </summary>
        private void OnCurrentCellChanged(object sender, EventArgs e)
        {
            ((DataGrid)sender).BeginEdit();
        }

        private void OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var grid = (DataGrid)sender;
            if (grid.SelectedItem == null)
            {
                return;
            }
            // This runs when the selection moves to a row other than the current cell's, for
            // example when it is set from outside. Resetting CurrentCell to the first column
            // triggers OnCurrentCellChanged, which starts editing there.
            if (grid.CurrentCell.Item != grid.SelectedItem)
            {
                grid.CurrentCell = new DataGridCellInfo(grid.SelectedItem, grid.Columns[0]);
                grid.ScrollIntoView(grid.SelectedItem);
            }
        }
    }
}
