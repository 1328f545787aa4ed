using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Report;
using Alsaren.miviVel.Protocol.Messages.Client.Report;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Managers.Report
{
    /// <summary>
    /// The reports of exams: the one being edited, written on the client's templates, kept until it
    /// is opened again, saved and read back over the server connection.
    /// </summary>
    public class NewReportManager : INewReportManager
    {
        private readonly IReportTemplateManager _templateManager;
        private readonly Dictionary<string, ReportInfo> _reportCaches = new Dictionary<string, ReportInfo>();
        private List<ReportInfo> _reportInfos = new List<ReportInfo>();

        /// <summary>
        /// Writes reports on the templates of <paramref name="templateManager"/>.
        /// </summary>
        public NewReportManager(IReportTemplateManager templateManager)
        {
            _templateManager = templateManager;
        }

        /// <inheritdoc />
        public event EventHandler NotifyImageLoadFailed;

        /// <inheritdoc />
        public ReportData ReportData { get; private set; }

        /// <summary>
        /// The carotid AI report generator; the carotid 3D part is not in this program, so none.
        /// </summary>
        public ICarotidReportGenerator CarotidReportGenerator => null;

        /// <inheritdoc />
        public IReportUploader ReportUploader { get; } = new ReportUploader();

        /// <summary>The exam's reports last read from the server.</summary>
        public IReadOnlyList<ReportInfo> ReportInfos => _reportInfos;

        /// <inheritdoc />
        public async Task<IEnumerable<ReportInfo>> GetServerReports(string examRecordId)
        {
            var cloud = AppManager.Instance.GetManager<IvCloudClientManager>();
            var request = new GetReportsRequest { AccountData = cloud.AccountMessage(), ExamRecordId = examRecordId };
            var result = GetReportsResult.Convert(await cloud.Leaf.SendAsync(request));
            if (result == null)
            {
                Logger.WriteLineError($"Get reports of exam {examRecordId} failed");
                return null;
            }
            return result.Reports.Select(r => ReportMessageConverter.ToReportInfo(r, _templateManager.ReportTemplates)).ToList();
        }

        /// <summary>
        /// Makes the report data of the report; without one, the report kept for the exam, else a new
        /// report on the first template with the patient's details.
        /// </summary>
        public void InitializeReportData(ExamRecord examRecord, ReportInfo reportInfo)
        {
            if (reportInfo == null && (examRecord == null || !_reportCaches.TryGetValue(examRecord.Id, out reportInfo)))
            {
                reportInfo = new ReportInfo { Template = _templateManager.ReportTemplates.FirstOrDefault() };
                reportInfo.ElementValues[ElementTag.ReportDescription] = new TextElementValue(string.Empty);
                reportInfo.ElementValues[ElementTag.ReportSummary] = new TextElementValue(string.Empty);
                reportInfo.ElementValues[ElementTag.ReportImages] = new ImageListElementValue(new List<IImageElementValue>());
                if (examRecord != null)
                {
                    reportInfo.ElementValues[ElementTag.PatientId] = new TextElementValue(examRecord.PatientId);
                    reportInfo.ElementValues[ElementTag.PatientName] = new TextElementValue(examRecord.PatientName);
                    reportInfo.ElementValues[ElementTag.PatientAge] = new TextElementValue(examRecord.Age);
                    reportInfo.ElementValues[ElementTag.PatientGender] = new TextElementValue(examRecord.Male);
                    reportInfo.ElementValues[ElementTag.PatientPhoneNumber] = new TextElementValue(examRecord.Mobile);
                    reportInfo.ElementValues[ElementTag.PatientPerfPhysician] = new TextElementValue(examRecord.ExamDoctor);
                }
            }
            ReportData = new ReportData { NewReportInfo = reportInfo, ExamRecord = examRecord };
        }

        /// <summary>
        /// Reads the exam's reports from the server.
        /// </summary>
        public void InitializeReportDataFromServer(ExamRecord examRecord)
        {
            GetReortInfosAsync(examRecord.Id).Wait();
        }

        /// <inheritdoc />
        public List<ReportData> GetRerportDataByRecordsAnReportsInfo(ExamRecord examRecord, List<ReportInfo> reportInfos)
        {
            return reportInfos.Select(r => new ReportData { NewReportInfo = r, ExamRecord = examRecord }).ToList();
        }

        /// <summary>
        /// Keeps the report for the exam being edited until it is opened again or saved.
        /// </summary>
        public void SaveReportCache(ReportInfo reportInfo)
        {
            var examRecordId = ReportData?.ExamRecord?.Id;
            if (examRecordId != null && reportInfo != null)
            {
                _reportCaches[examRecordId] = reportInfo;
            }
        }

        /// <summary>
        /// Saves the report to the exam being edited on the server, uncommitted, with its images when
        /// <paramref name="saveImages"/>; the report kept for the exam is dropped.
        /// </summary>
        public void SaveReport(ReportInfo reportInfo, bool saveImages)
        {
            var cloud = AppManager.Instance.GetManager<IvCloudClientManager>();
            var examRecordId = ReportData?.ExamRecord?.Id;
            var request = new UploadReportRequest
            {
                AccountData = cloud.AccountMessage(),
                ExamRecordId = examRecordId,
                Report = ReportMessageConverter.ToMessage(reportInfo, reportInfo.CustomTagList, saveImages, false),
            };
            if (ResultMessage.Convert(cloud.Leaf.Send(request)) != CCR.OK)
            {
                Logger.WriteLineError($"Save report {reportInfo.Id} failed");
                return;
            }
            _reportCaches.Remove(examRecordId);
        }

        /// <inheritdoc />
        public async Task GetReortInfosAsync(string examRecordId)
        {
            _reportInfos = (await GetServerReports(examRecordId))?.ToList() ?? new List<ReportInfo>();
        }

        /// <inheritdoc />
        public async Task<IEnumerable<CustomTagTree>> GetCustomTagTrees()
        {
            var cloud = AppManager.Instance.GetManager<IvCloudClientManager>();
            var result = GetCustomTagTreesResult.Convert(await cloud.Leaf.SendAsync(new GetCustomTagTreesRequest { AccountData = cloud.AccountMessage() }));
            return (result?.Trees ?? new List<CustomTagTreeMessage>()).Select(ToTree).ToList();
        }

        /// <summary>
        /// Keeps the report, with the remote images chosen in it, as the one uploaded.
        /// </summary>
        public Task UpdateRemoteImagesAsync(ReportInfo reportInfo)
        {
            if (ReportData != null)
            {
                ReportData.NewReportInfo = reportInfo;
            }
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public void RestReportData()
        {
            ReportData = null;
        }

        /// <inheritdoc />
        public void Clear__reportInfos()
        {
            _reportInfos.Clear();
        }

        private static CustomTagTree ToTree(CustomTagTreeMessage message)
        {
            return new CustomTagTree { Code = message.Code, Name = message.Name, IsRequired = message.IsRequired, Children = message.Children.Select(ToTree).ToList() };
        }
    }
}
