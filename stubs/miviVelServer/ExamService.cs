// Part of the server stand-in: the exam service (exam records, their images and cines, and the
// quality-control scores given to them), kept in memory. Exams come from the cases and patient
// exams the client creates; no report service here marks an exam's report finished.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas;

namespace miviVelServer
{
    /// <summary>
    /// Answers the exam and quality-control messages.
    /// </summary>
    public static class ExamService
    {
        private const int Jpg = 5;
        private const int Mp4 = 6;

        /// <summary>
        /// Adds the exam handlers, with no exams yet.
        /// </summary>
        public static void Register(ServerLeaf server)
        {
            var records = new ConcurrentDictionary<string, AddExamRecordRequest>();
            var datas = new ConcurrentDictionary<string, ExamDataMessage>();
            var files = new ConcurrentDictionary<string, byte[]>();
            var scores = new ConcurrentDictionary<string, ConcurrentDictionary<string, QualityControlDataClientMessage>>();

            server.Handle<AddExamRecordRequest>(r =>
            {
                if (string.IsNullOrEmpty(r.Id) || string.IsNullOrEmpty(r.PatientId))
                {
                    return CCR.Failed;
                }
                records[r.Id] = r;
                return CCR.OK;
            });
            server.Handle<CreateCaseRequest>(r =>
            {
                var images = r.Images ?? new List<CaseImageMessage>();
                if (images.Count == 0 || images.Any(i => string.IsNullOrEmpty(i.Id) || datas.ContainsKey(i.Id) || i.Data == null || i.Data.Length == 0)
                    || images.Select(i => i.Id).Distinct().Count() != images.Count)
                {
                    return CCR.Failed;
                }
                var record = new AddExamRecordRequest { Id = Guid.NewGuid().ToString("N").ToUpper(), PatientId = r.PatientId, PatientName = r.PatientName, CreateTime = DateTime.UtcNow };
                for (var i = 0; i < images.Count; i++)
                {
                    files[images[i].Id] = images[i].Data;
                    datas[images[i].Id] = new ExamDataMessage
                    {
                        Id = images[i].Id, ExamRecordId = record.Id, Index = i, IsMovie = images[i].IsVideo, Application = images[i].AiType,
                        DataType = images[i].IsVideo ? Mp4 : Jpg, Size = images[i].Data.Length,
                    };
                }
                records[record.Id] = record;
                return new CreateCaseResult { ExamRecordId = record.Id };
            });
            server.Handle<FindExamDatasRequest>(r =>
            {
                if (!records.ContainsKey(r.ExamRecordId ?? string.Empty))
                {
                    return CCR.Failed;
                }
                var found = datas.Values.Where(d => d.ExamRecordId == r.ExamRecordId).OrderBy(d => d.Index).ToList();
                var given = found.SelectMany(d => scores.TryGetValue(d.Id, out var s) ? s.Values : Enumerable.Empty<QualityControlDataClientMessage>()).ToList();
                return new FindExamDatasResult
                {
                    ExamDatas = found,
                    AverageScore = given.Count == 0 ? 0 : given.Average(s => s.Score),
                    ScoredCount = found.Count(d => scores.TryGetValue(d.Id, out var s) && !s.IsEmpty),
                };
            });
            server.Handle<DownloadExamDataRequest>(r =>
            {
                if (!files.TryGetValue(r.ExamDataId ?? string.Empty, out var file) || r.Offset < 0 || r.Offset > file.Length || r.Length <= 0)
                {
                    return CCR.StorageFileNotExists;
                }
                var part = new byte[Math.Min(r.Length, file.Length - r.Offset)];
                Array.Copy(file, r.Offset, part, 0, part.Length);
                return new DownloadExamDataResult { Data = part, TotalLength = file.Length };
            });
            server.Handle<GetQualityControlDatasByIdRequest>(r => !datas.ContainsKey(r.ExamDataId ?? string.Empty) ? CCR.Failed : new GetQCDataByIdResult
            {
                QualityControlDatas = scores.TryGetValue(r.ExamDataId, out var s) ? s.Values.OrderBy(q => q.ControlTime).ToList() : new List<QualityControlDataClientMessage>(),
            });
            server.Handle<AddQualityControlDataRequest>(r => Score(r, datas, scores, false));
            server.Handle<EditQualityControlDataRequest>(r => Score(r, datas, scores, true));
            server.Handle<CheckRecordFinishedRequest>(r => records.ContainsKey(r.ExamRecordId ?? string.Empty) ? new CheckRecordFinishedResult { IsFinished = false } : CCR.Failed);
        }

        private static Message Score(AddQualityControlDataRequest r, ConcurrentDictionary<string, ExamDataMessage> datas,
            ConcurrentDictionary<string, ConcurrentDictionary<string, QualityControlDataClientMessage>> scores, bool edit)
        {
            var items = r.ScoreItems ?? new List<QualityControlScoreItemClientMessage>();
            if (!datas.ContainsKey(r.ExamDataId ?? string.Empty) || string.IsNullOrEmpty(r.AccountId) || string.IsNullOrEmpty(r.Opinion)
                || items.Count != 5 || items.Select(i => i.Sort).OrderBy(s => s).Where((s, i) => s != i).Any() || items.Any(i => i.Score < 0 || i.Score > 10))
            {
                return CCR.Failed;
            }
            var given = scores.GetOrAdd(r.ExamDataId, id => new ConcurrentDictionary<string, QualityControlDataClientMessage>());
            if (given.ContainsKey(r.AccountId) != edit)
            {
                return CCR.Failed;
            }
            given[r.AccountId] = new QualityControlDataClientMessage
            {
                ControlPersonId = r.AccountId, ControlPersonName = r.AccountData?.AccountName ?? r.AccountId, ControlTime = DateTime.UtcNow,
                Opinion = r.Opinion, Score = items.Sum(i => i.Score), ScoreItems = items.OrderBy(i => i.Sort).ToList(),
            };
            return CCR.OK;
        }
    }
}
