using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a date the report fills from its data.
    /// </summary>
    public class DateTimeViewModel : TextViewModel, IInputElementViewModel
    {
        /// <summary>
        /// Wraps the date element.
        /// </summary>
        public DateTimeViewModel(DateTimeElement element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <summary>
        /// The .NET format the date is written with.
        /// </summary>
        public string DateTimeFormat
        {
            get => ((DateTimeElement)Element).DateTimeFormat;
            set => Change(() => ((DateTimeElement)Element).DateTimeFormat = value);
        }

        /// <summary>
        /// Whether the date is taken at the time the report is made.
        /// </summary>
        public bool IsRealTime
        {
            get => ((DateTimeElement)Element).IsRealTime;
            set => Change(() => ((DateTimeElement)Element).IsRealTime = value);
        }

        /// <summary>
        /// Whether the date is filled in only, not typed.
        /// </summary>
        public bool IsReadOnly
        {
            get => ((DateTimeElement)Element).IsReadOnly;
            set => Change(() => ((DateTimeElement)Element).IsReadOnly = value);
        }

        /// <inheritdoc />
        public bool RequiredSettingFinished()
        {
            return Tag != null;
        }
    }
}
