using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// One template in a template list: its name and whether the user made it.
    /// </summary>
    public class ReportTemplateViewModel : Alsaren.IUS.Common.Client.ViewModels.ViewModel
    {
        /// <summary>
        /// Wraps the template.
        /// </summary>
        public ReportTemplateViewModel(ReportTemplateDocument reportTemplateDocument)
        {
            ReportTemplateDocument = reportTemplateDocument;
        }

        /// <summary>
        /// The template.
        /// </summary>
        public ReportTemplateDocument ReportTemplateDocument { get; }

        /// <summary>
        /// The template's name.
        /// </summary>
        public string Name => ReportTemplateDocument?.Name;

        /// <summary>
        /// Whether the user made the template (only such templates can be deleted).
        /// </summary>
        public bool IsCustom => ReportTemplateDocument?.IsCustom ?? false;
    }
}
