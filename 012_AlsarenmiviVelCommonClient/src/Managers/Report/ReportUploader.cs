using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Report;
using Alsaren.miviVel.Protocol.Messages.Client.Report;

namespace Alsaren.miviVel.Common.Client.Managers.Report
{
    /// <summary>
    /// Commits reports, with their images and custom tag codes, to the server.
    /// </summary>
    public class ReportUploader : IReportUploader
    {
        /// <summary>
        /// Commits the report to its exam; a report saved before is replaced. Throws when the server
        /// refuses it.
        /// </summary>
        public async Task Upload(ReportData reportData, List<string> tagCodes, bool isSaved)
        {
            var cloud = AppManager.Instance.GetManager<IvCloudClientManager>();
            var request = new UploadReportRequest
            {
                AccountData = cloud.AccountMessage(),
                ExamRecordId = reportData.ExamRecord?.Id,
                Report = ReportMessageConverter.ToMessage(reportData.NewReportInfo, tagCodes, true, true),
            };
            var result = ResultMessage.Convert(await cloud.Leaf.SendAsync(request));
            if (result != CCR.OK)
            {
                throw new InvalidOperationException($"Upload report {reportData.NewReportInfo.Id} failed: {result?.Description}");
            }
        }

        /// <summary>
        /// Commits each report in turn.
        /// </summary>
        public async Task Upload(List<ReportData> reportDatas, List<string> tagCodes, bool isSaved)
        {
            foreach (var reportData in reportDatas)
            {
                await Upload(reportData, tagCodes, isSaved);
            }
        }
    }
}
