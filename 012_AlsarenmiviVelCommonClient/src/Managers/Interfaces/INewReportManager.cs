using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.RegisterAccount;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Report;
using Alsaren.IUS.Common.Network.Leaf;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Reports of exams.
    /// </summary>
    public interface INewReportManager
    {
        /// <summary>The exam's reports on the server.</summary>
        Task<IEnumerable<Alsaren.miviVel.Report.Models.ReportInfo>> GetServerReports(string examRecordId);

        /// <summary>The report being edited.</summary>
        ReportData ReportData { get; }

        /// <summary>Generates the carotid AI report and loads its images.</summary>
        ICarotidReportGenerator CarotidReportGenerator { get; }

        /// <summary>Uploads reports to the server.</summary>
        IReportUploader ReportUploader { get; }

        /// <summary>Raised when an image of the report could not be downloaded.</summary>
        event EventHandler NotifyImageLoadFailed;

        /// <summary>Makes the report data for the exam's report (a new one when none is given).</summary>
        void InitializeReportData(ExamRecord examRecord, Alsaren.miviVel.Report.Models.ReportInfo reportInfo);

        /// <summary>Completes the report data with what the server holds for the exam.</summary>
        void InitializeReportDataFromServer(ExamRecord examRecord);

        /// <summary>The report data of each report of the exam.</summary>
        List<ReportData> GetRerportDataByRecordsAnReportsInfo(ExamRecord examRecord, List<Alsaren.miviVel.Report.Models.ReportInfo> reportInfos);

        /// <summary>Keeps an unsaved report until it is opened again.</summary>
        void SaveReportCache(Alsaren.miviVel.Report.Models.ReportInfo reportInfo);

        /// <summary>Saves a report (and its images when <paramref name="saveImages"/>).</summary>
        void SaveReport(Alsaren.miviVel.Report.Models.ReportInfo reportInfo, bool saveImages);

        /// <summary>Reloads the exam's reports.</summary>
        Task GetReortInfosAsync(string examRecordId);

        /// <summary>The custom tag trees a report can be labelled with.</summary>
        Task<IEnumerable<CustomTagTree>> GetCustomTagTrees();

        /// <summary>Writes the remote images chosen into the report.</summary>
        Task UpdateRemoteImagesAsync(Alsaren.miviVel.Report.Models.ReportInfo reportInfo);

        /// <summary>Forgets the report being edited.</summary>
        void RestReportData();

        /// <summary>Forgets the reports loaded.</summary>
        void Clear__reportInfos();
    }
}
