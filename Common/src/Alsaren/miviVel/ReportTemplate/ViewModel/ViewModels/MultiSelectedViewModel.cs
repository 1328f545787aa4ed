using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a multiple-choice selector laid out in a row.
    /// </summary>
    public class MultiSelectedViewModel : SelectorViewModel
    {
        /// <summary>
        /// Wraps the selector.
        /// </summary>
        public MultiSelectedViewModel(MultiSelected element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <summary>
        /// How the choices are shown (check boxes or text).
        /// </summary>
        public SelectorDisplayStyle DisplayStyle
        {
            get => ((MultiSelected)Element).DisplayStyle;
            set => Change(() => ((MultiSelected)Element).DisplayStyle = value);
        }

        /// <inheritdoc />
        public override bool ShowDisplayStyle => true;
    }
}
