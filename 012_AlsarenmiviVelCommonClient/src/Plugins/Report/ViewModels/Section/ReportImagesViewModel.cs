using Alsaren.miviVel.Common.Client.Common.ViewModels;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// A tab of images the report can show; its images are marked selected for the element value
    /// being edited.
    /// </summary>
    public class ReportImagesViewModel : TabItemViewModel
    {
        /// <summary>Creates the tab with its header (a translation key).</summary>
        public ReportImagesViewModel(string header) : base(header)
        {
        }

        /// <summary>The report's value the images are chosen for; null when none.</summary>
        public IElementValue ElementValue { get; private set; }

        /// <summary>Marks the images of the value as selected.</summary>
        public void SetReportElementValue(IElementValue elementValue)
        {
            ElementValue = elementValue;
            OnPropertyChanged(() => ElementValue);
        }
    }
}
