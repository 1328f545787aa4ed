using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels
{
    /// <summary>
    /// A paragraph of the report being edited: the template's paragraph, with the report it fills.
    /// </summary>
    public class ParagraphViewModel : Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels.ParagraphViewModel
    {
        /// <summary>Shows the paragraph of the report.</summary>
        public ParagraphViewModel(Paragraph paragraph, ReportInfo reportInfo) : base(paragraph, null)
        {
            ReportInfo = reportInfo;
        }

        /// <summary>The report.</summary>
        public ReportInfo ReportInfo { get; }
    }
}
