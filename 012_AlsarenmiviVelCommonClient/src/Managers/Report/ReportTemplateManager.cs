using System.Collections.Generic;
using System.Linq;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using ReportTemplateDesigner.Managers;

namespace Alsaren.miviVel.Common.Client.Managers.Report
{
    /// <summary>
    /// The report templates in the template folders, read through the template designer's storage.
    /// </summary>
    public class ReportTemplateManager : IReportTemplateManager
    {
        private readonly ReportTemplateStorage _storage;
        private List<IReportTemplateDocument> _templates;

        /// <summary>
        /// Reads the templates of the storage's folders.
        /// </summary>
        public ReportTemplateManager(ReportTemplateStorage storage)
        {
            _storage = storage;
            Refresh();
        }

        /// <inheritdoc />
        public IEnumerable<IReportTemplateDocument> ReportTemplates => _templates;

        /// <inheritdoc />
        public void Refresh()
        {
            _templates = _storage.GetAll<ReportTemplateDocument>().Cast<IReportTemplateDocument>().ToList();
        }
    }
}
