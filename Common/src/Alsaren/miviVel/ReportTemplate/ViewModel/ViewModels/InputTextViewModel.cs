using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a text field the report fills from its data.
    /// </summary>
    public class InputTextViewModel : TextViewModel, IInputElementViewModel
    {
        /// <summary>
        /// Wraps the field.
        /// </summary>
        public InputTextViewModel(InputText element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <inheritdoc />
        public bool RequiredSettingFinished()
        {
            return Tag != null || MeasureTag != null;
        }
    }
}
