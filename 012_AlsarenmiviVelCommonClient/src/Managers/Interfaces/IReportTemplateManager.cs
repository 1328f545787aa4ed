using System.Collections.Generic;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The report templates a report is written on.
    /// </summary>
    public interface IReportTemplateManager
    {
        /// <summary>The templates.</summary>
        IEnumerable<IReportTemplateDocument> ReportTemplates { get; }

        /// <summary>Reloads the templates.</summary>
        void Refresh();
    }
}
