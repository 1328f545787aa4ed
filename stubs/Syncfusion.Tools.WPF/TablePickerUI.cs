// Stand-in for Syncfusion's TablePickerUI (WPF tools): a grid of cells; clicking one selects it
// (SelectedCell, zero-based) and raises Click.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// Picks a table size by cell.
    /// </summary>
    public class TablePickerUI : ContentControl
    {
        /// <summary>
        /// Creates an 8 x 10 picker.
        /// </summary>
        public TablePickerUI()
        {
            var grid = new UniformGrid { Rows = 8, Columns = 10 };
            for (var i = 0; i < grid.Rows * grid.Columns; i++)
            {
                var cell = new TableInfo(i / grid.Columns, i % grid.Columns);
                var button = new Button { Width = 14, Height = 14 };
                button.Click += (s, e) =>
                {
                    SelectedCell = cell;
                    Click?.Invoke(this, e);
                };
                grid.Children.Add(button);
            }
            Content = grid;
        }

        /// <summary>
        /// Raised when a cell is clicked.
        /// </summary>
        public event RoutedEventHandler Click;

        /// <summary>
        /// The cell clicked last, or null.
        /// </summary>
        public TableInfo SelectedCell { get; private set; }
    }
}
