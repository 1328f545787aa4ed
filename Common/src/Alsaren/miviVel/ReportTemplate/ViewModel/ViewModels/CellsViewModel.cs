using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Args;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// Base of the table and grid view models: one cell view model per cell position, rebuilt
    /// when the cells change shape.
    /// </summary>
    public abstract class CellsViewModel : ReportElementViewModel, IBlockViewModel
    {
        /// <summary>
        /// Wraps the grid and its cells.
        /// </summary>
        protected CellsViewModel(RTGrid grid, IElementViewModel parent) : base(grid, parent)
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
        /// Raised before the cells are rebuilt.
        /// </summary>
        public event EventHandler CellsClear;

        /// <summary>
        /// Raised after the cells are rebuilt, with the cells added and removed.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<KeyValuePair<CellPostion, CellViewModel>>> CellsChanged;

        /// <summary>
        /// Rebuilds the cell view models from the grid's cells.
        /// </summary>
        public void ResetCells()
        {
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
