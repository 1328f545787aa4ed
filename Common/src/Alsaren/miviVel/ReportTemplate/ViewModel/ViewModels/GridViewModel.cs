using System.Collections.Generic;
using System.Linq;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a dynamic grid (rows filled from data).
    /// </summary>
    public class GridViewModel : CellsViewModel
    {
        /// <summary>
        /// Wraps the grid.
        /// </summary>
        public GridViewModel(RTGrid grid, IElementViewModel parent) : base(grid, parent)
        {
        }

        /// <summary>
        /// The view models of every inline element in the grid's cells.
        /// </summary>
        public IEnumerable<IElementViewModel> Elements => Cells.Values
            .SelectMany(c => c.Blocks).OfType<ParagraphViewModel>().SelectMany(p => p.Elements);
    }
}
