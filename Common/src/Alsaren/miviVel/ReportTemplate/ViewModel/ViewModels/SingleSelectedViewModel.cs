using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a single-choice selector laid out in a row.
    /// </summary>
    public class SingleSelectedViewModel : SelectorViewModel
    {
        /// <summary>
        /// Wraps the selector.
        /// </summary>
        public SingleSelectedViewModel(SingleSelected element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <summary>
        /// How the choices are shown (check boxes or text).
        /// </summary>
        public SelectorDisplayStyle DisplayStyle
        {
            get => ((SingleSelected)Element).DisplayStyle;
            set => Change(() => ((SingleSelected)Element).DisplayStyle = value);
        }

        /// <inheritdoc />
        public override bool ShowDisplayStyle => true;
    }
}
