using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a multiple-choice selector laid out in a column.
    /// </summary>
    public class MultiSelectedVerticalViewModel : SelectorViewModel
    {
        /// <summary>
        /// Wraps the selector.
        /// </summary>
        public MultiSelectedVerticalViewModel(MultiSelectedVertical element, IElementViewModel parent) : base(element, parent)
        {
        }
    }
}
