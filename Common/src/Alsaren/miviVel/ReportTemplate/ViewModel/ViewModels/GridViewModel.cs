using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Args;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a grid (a dynamic grid, or a table): one cell view model per cell
    /// position, rebuilt when the cells change shape.
    /// </summary>
    public class GridViewModel : ReportElementViewModel, IBlockViewModel
    {
        private List<RTRowDefinition> _shownRows = new List<RTRowDefinition>();
        private List<RTColumnDefinition> _shownColumns = new List<RTColumnDefinition>();

        /// <summary>
        /// Wraps the grid and its cells.
        /// </summary>
        public GridViewModel(RTGrid grid, IElementViewModel parent) : base(grid, parent)
        {
            Cells = new Dictionary<CellPostion, CellViewModel>();
            ResetCells();
        }

        /// <summary>
        /// The grid or table.
        /// </summary>
        public RTGrid Grid => (RTGrid)Element;

        /// <summary>
        /// The cell view models by position.
        /// </summary>
        public Dictionary<CellPostion, CellViewModel> Cells { get; }

        /// <summary>
        /// The row definitions of the grid.
        /// </summary>
        public List<RTRowDefinition> RowDefinitions => Grid.RowDefinitions;

        /// <summary>
        /// The column definitions of the grid.
        /// </summary>
        public List<RTColumnDefinition> ColumnDefinitions => Grid.ColumnDefinitions;

        /// <summary>
        /// Raised when the row definitions are replaced, with the old and new ones.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<RTRowDefinition>> RowDefinitionCollectionChanged;

        /// <summary>
        /// Raised when the column definitions are replaced, with the old and new ones.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<RTColumnDefinition>> ColumnDefinitionCollectionChanged;

        /// <summary>
        /// Raised with the rows whose height changed.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<RTRowDefinition>> RowHeightChanged;

        /// <summary>
        /// Raised with the columns whose width changed.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<RTColumnDefinition>> ColumnWidthChanged;

        /// <summary>
        /// Raised before the cells are rebuilt.
        /// </summary>
        public event EventHandler CellsClear;

        /// <summary>
        /// Raised after the cells are rebuilt, with the cells added and removed.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<KeyValuePair<CellPostion, CellViewModel>>> CellsChanged;

        /// <summary>
        /// The view models of every inline element in the grid's cells.
        /// </summary>
        public IEnumerable<IElementViewModel> Elements => Cells.Values
            .SelectMany(c => c.Blocks).OfType<ParagraphViewModel>().SelectMany(p => p.Elements);

        /// <summary>
        /// After an edit of the grid's model (split, merge, insert, delete, sizes): tells the view
        /// the row and column definitions anew and rebuilds the cells.
        /// </summary>
        public void Refresh()
        {
            var rows = RowDefinitions.ToList();
            var columns = ColumnDefinitions.ToList();
            RowDefinitionCollectionChanged?.Invoke(this, new CollectionChangedArgs<RTRowDefinition>(rows, _shownRows));
            ColumnDefinitionCollectionChanged?.Invoke(this, new CollectionChangedArgs<RTColumnDefinition>(columns, _shownColumns));
            RowHeightChanged?.Invoke(this, new CollectionChangedArgs<RTRowDefinition>(rows, Enumerable.Empty<RTRowDefinition>()));
            ColumnWidthChanged?.Invoke(this, new CollectionChangedArgs<RTColumnDefinition>(columns, Enumerable.Empty<RTColumnDefinition>()));
            ResetCells();
        }

        /// <summary>
        /// Sets the column widths (points) from the view, one per column; extra values are ignored.
        /// </summary>
        public void UpdateColWidth(List<double> widths)
        {
            for (var i = 0; i < ColumnDefinitions.Count && i < widths.Count; i++)
            {
                ColumnDefinitions[i].Width = widths[i];
            }
        }

        /// <summary>
        /// Rebuilds the cell view models from the grid's cells.
        /// </summary>
        public void ResetCells()
        {
            _shownRows = RowDefinitions.ToList();
            _shownColumns = ColumnDefinitions.ToList();
            var removed = Cells.ToList();
            CellsClear?.Invoke(this, EventArgs.Empty);
            Cells.Clear();
            foreach (var pair in Grid.Cells.OrderBy(c => c.Key.Row).ThenBy(c => c.Key.Column))
            {
                Cells.Add(pair.Key, new CellViewModel(pair.Value, this));
            }
            CellsChanged?.Invoke(this, new CollectionChangedArgs<KeyValuePair<CellPostion, CellViewModel>>(Cells.ToList(), removed));
        }
    }
}
