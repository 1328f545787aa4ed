using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// A text of the report (description or summary) edited on its own.
    /// </summary>
    public class ReportTextViewModel : ViewModel
    {
        private readonly TextElementValue _value;

        /// <summary>Edits the report's text value.</summary>
        public ReportTextViewModel(TextElementValue value)
        {
            _value = value;
        }

        /// <summary>The text, written to the report.</summary>
        public string Value
        {
            get => _value.Value;
            set
            {
                _value.Value = value;
                OnPropertyChanged(() => Value);
            }
        }
    }
}
