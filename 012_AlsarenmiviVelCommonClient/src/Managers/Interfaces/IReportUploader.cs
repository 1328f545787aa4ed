using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Report;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Uploads reports, with their custom tag codes, to the server.
    /// </summary>
    public interface IReportUploader
    {
        /// <summary>Uploads a report; <paramref name="isSaved"/> tells that it was saved before.</summary>
        Task Upload(ReportData reportData, List<string> tagCodes, bool isSaved);

        /// <summary>Uploads the reports of an exam.</summary>
        Task Upload(List<ReportData> reportDatas, List<string> tagCodes, bool isSaved);
    }
}
