using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace Alsaren.miviVel.Common.Client.Plugins.ReportTemplate.ViewModels
{
    /// <summary>
    /// A table of the report being edited: the template's table, with the report it fills.
    /// </summary>
    public class RETableViewModel : TableViewModel
    {
        /// <summary>Shows the table of the report.</summary>
        public RETableViewModel(RTTable table, ReportInfo reportInfo) : base(table, null)
        {
            ReportInfo = reportInfo;
        }

        /// <summary>The report.</summary>
        public ReportInfo ReportInfo { get; }
    }
}
