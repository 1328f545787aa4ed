// Part of the server stand-in: the report service, kept in memory. It keeps each exam's reports as
// the client sends them (values as the client's JSON, not read here) and a few custom tag trees.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Messages.Client.Report;

namespace miviVelServer
{
    /// <summary>
    /// Answers the report messages: an exam's reports, storing a report, the custom tag trees.
    /// </summary>
    public static class ReportService
    {
        /// <summary>
        /// Adds the report handlers.
        /// </summary>
        public static void Register(ServerLeaf server)
        {
            var reports = new ConcurrentDictionary<string, ConcurrentDictionary<string, ReportMessage>>();
            server.Handle<GetReportsRequest>(r => new GetReportsResult
            {
                Reports = reports.TryGetValue(r.ExamRecordId ?? string.Empty, out var exam) ? exam.Values.OrderBy(x => x.Id).ToList() : new List<ReportMessage>(),
            });
            server.Handle<UploadReportRequest>(r =>
            {
                if (string.IsNullOrEmpty(r.ExamRecordId) || string.IsNullOrEmpty(r.Report?.Id))
                {
                    return CCR.Failed;
                }
                reports.GetOrAdd(r.ExamRecordId, _ => new ConcurrentDictionary<string, ReportMessage>())[r.Report.Id] = r.Report;
                return CCR.OK;
            });
            server.Handle<GetCustomTagTreesRequest>(r => new GetCustomTagTreesResult
            {
                Trees = new List<CustomTagTreeMessage>
                {
                    new CustomTagTreeMessage
                    {
                        Code = "Result", Name = "Result", IsRequired = false,
                        Children = { new CustomTagTreeMessage { Code = "Normal", Name = "Normal" }, new CustomTagTreeMessage { Code = "Abnormal", Name = "Abnormal" } },
                    },
                    new CustomTagTreeMessage { Code = "Teaching", Name = "Teaching case" },
                },
            });
        }
    }
}
