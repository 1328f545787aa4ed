// Part of the server stand-in: the remote consultation service, kept in memory. It starts with two
// central hospitals and their experts; consultations are the ones its clients create. It stores no
// consultation reports (nothing here writes them), and text-message sharing is off (no SMS gateway).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Messages.Client;
using Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis;
using Alsaren.miviVel.Protocol.Messages.Client.Share;

namespace miviVelServer
{
    /// <summary>
    /// Answers the remote consultation messages: consultations, hospitals, experts, evaluations, reports.
    /// </summary>
    public static class RemoteDiagnosisService
    {
        // The client's ConsultationState values.
        private const int Queue = 0, Arranged = 1, Consulting = 2, Complete = 3, WithDrawn = 5;

        private class Entry
        {
            public string OwnerId;
            public ConsultationRecordMessage Record;
            public AddConsultationEvaluateRequest Evaluation;
        }

        /// <summary>
        /// Adds the consultation handlers.
        /// </summary>
        public static void Register(ServerLeaf server)
        {
            var hospitals = new[] { Item("H-01", "Central Hospital"), Item("H-02", "University Hospital") };
            var experts = new Dictionary<string, IdNameMessage[]>
            {
                ["H-01"] = new[] { Item("E-01", "Dr. Lin"), Item("E-02", "Dr. Moreau") },
                ["H-02"] = new[] { Item("E-03", "Dr. Okafor") },
            };
            var entries = new ConcurrentDictionary<string, Entry>();
            bool Visible(Entry e, ClientAccountMessage account) => account != null && (e.OwnerId == account.AccountId || e.Record.Expert?.Id == account.AccountId);
            Entry Find(string id, ClientAccountMessage account) => entries.TryGetValue(id ?? string.Empty, out var e) && Visible(e, account) ? e : null;

            server.Handle<FindHospitalsRequest>(r => new IdNameListResult { Items = hospitals.ToList() });
            server.Handle<FindExpertsRequest>(r => new IdNameListResult { Items = experts.TryGetValue(r.HospitalId ?? string.Empty, out var list) ? list.ToList() : new List<IdNameMessage>() });
            server.Handle<FindConsultationRecordsRequest>(r => new FindConsultationRecordsResult
            {
                Records = entries.Values.Where(e => Visible(e, r.AccountData))
                    .Where(e => e.Record.AppointmentTime.Date >= r.StartTime.Date && e.Record.AppointmentTime.Date <= r.EndTime.Date)
                    .Where(e => string.IsNullOrEmpty(r.Keyword) || (e.Record.PatientName ?? string.Empty).Contains(r.Keyword) || (e.Record.PatientID ?? string.Empty).Contains(r.Keyword))
                    .Where(e => r.EvaluateGrade == 0 || (r.EvaluateGrade == 1 ? e.Evaluation == null : e.Evaluation?.EvaluateGrade == r.EvaluateGrade))
                    .Select(e => e.Record).OrderByDescending(c => c.AppointmentTime).ThenBy(c => c.Id, StringComparer.Ordinal)
                    .Skip(r.Skip).Take(r.Take).ToList(),
            });
            server.Handle<SaveConsultationRecordRequest>(r =>
            {
                var record = r.Record;
                if (r.AccountData == null || record == null || !hospitals.Any(h => h.Id == record.CentralHospital?.Id))
                {
                    return CCR.Failed;
                }
                if (string.IsNullOrEmpty(record.Id))
                {
                    record.Id = Guid.NewGuid().ToString("N");
                    record.CreateTime = DateTime.Now;
                    record.State = Queue;
                    entries[record.Id] = new Entry { OwnerId = r.AccountData.AccountId, Record = record };
                    return CCR.OK;
                }
                var entry = Find(record.Id, r.AccountData);
                if (entry == null || entry.Record.State >= Consulting)
                {
                    return CCR.Failed;
                }
                record.CreateTime = entry.Record.CreateTime;
                record.State = entry.Record.State;
                entry.Record = record;
                return CCR.OK;
            });
            server.Handle<ArrangeConsultationRequest>(r =>
            {
                var entry = Find(r.ConsultationRecordId, r.AccountData);
                var expertId = r.Expert?.Id ?? string.Empty;
                if (entry == null || entry.Record.State > Arranged
                    || (expertId != string.Empty && !(experts.TryGetValue(entry.Record.CentralHospital?.Id ?? string.Empty, out var list) && list.Any(x => x.Id == expertId))))
                {
                    return CCR.Failed;
                }
                entry.Record.AppointmentTime = r.AppointmentTime;
                entry.Record.Expert = expertId == string.Empty ? null : r.Expert;
                entry.Record.State = Arranged;
                return CCR.OK;
            });
            server.Handle<ChangeConsultationStateRequest>(r =>
            {
                var entry = Find(r.ConsultationRecordId, r.AccountData);
                var allowed = entry != null && (r.State == WithDrawn ? entry.Record.State <= Arranged
                    : r.State == Complete && (entry.Record.State == Arranged || entry.Record.State == Consulting));
                if (allowed)
                {
                    entry.Record.State = r.State;
                }
                return allowed ? CCR.OK : CCR.Failed;
            });
            server.Handle<AddConsultationEvaluateRequest>(r =>
            {
                var entry = Find(r.ConsultationRecordId, r.AccountData);
                if (entry == null || entry.Record.State != Complete || entry.Evaluation != null)
                {
                    return CCR.Failed;
                }
                entry.Evaluation = new AddConsultationEvaluateRequest { ConsultationRecordId = r.ConsultationRecordId, EvaluateGrade = r.EvaluateGrade, Feedback = r.Feedback };
                return CCR.OK;
            });
            server.Handle<FindConsultationEvaluationsRequest>(r => new FindConsultationEvaluationsResult
            {
                Evaluations = entries.Values.Where(e => Visible(e, r.AccountData) && e.Evaluation != null).Select(e => e.Evaluation).ToList(),
            });
            server.Handle<GetConsultationReportsRequest>(r => Find(r.ConsultationRecordId, r.AccountData) == null ? CCR.Failed : new GetConsultationReportsResult());
            server.Handle<GetSmsShareStateRequest>(r => CCR.Failed);
        }

        private static IdNameMessage Item(string id, string name) => new IdNameMessage { Id = id, Name = name };
    }
}
