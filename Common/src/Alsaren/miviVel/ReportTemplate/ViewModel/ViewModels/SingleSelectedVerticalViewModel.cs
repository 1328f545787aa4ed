using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a single-choice selector laid out in a column.
    /// </summary>
    public class SingleSelectedVerticalViewModel : SelectorViewModel
    {
        /// <summary>
        /// Wraps the selector.
        /// </summary>
        public SingleSelectedVerticalViewModel(SingleSelected element, IElementViewModel parent) : base(element, parent)
        {
        }
    }
}
