/*
 * Drives RemoteDiagnosisManager and the add-appointment page against the server started by
 * ServerTestBase with a "doctor" and a "nurse" account. The first test takes appointments through
 * creation, arranging with an expert, finishing, evaluation and withdrawal. It checks which calls
 * are refused in each state, and that ConsultationRecordsChanged reports what the grade, keyword
 * and date filters select. The second test fills the page, is refused until a terminal is picked,
 * and then reads back the stored appointment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Account;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Alsaren.miviVel.Common.Client.Managers.RemoteDiagnosis;
using Alsaren.miviVel.Common.Client.Managers.Share;
using Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Login;
using Xunit;

namespace miviVel.Tests.CommonClient
{
    /// <summary>
    /// Shares the collection with other tests that register managers in AppManager.Instance; xUnit
    /// runs one test of a collection at a time, so those registrations don't interleave.
    /// </summary>
    [Collection("AppManager")]
    public class RemoteDiagnosisTests : ServerTestBase
    {
        public RemoteDiagnosisTests() : base("doctor:secret", "nurse:other")
        {
        }

        [Fact]
        public void AppointmentArrangedFinishedEvaluatedAndFiltered()
        {
            Assert.Equal(LoginStatus.Success, _cloud.Login("doctor", "secret", LoginSource.PC, "c1"));
            var manager = new RemoteDiagnosisManager();
            var hospital = manager.GetHospitalsAsync().Result.First();
            var experts = manager.GetExpertsAsync(hospital.Id).Result;
            // The first hospital has two experts and the last exactly one; that one serves below
            // as an expert outside the appointment's hospital.
            Assert.Equal(2, experts.Count);
            var otherExpert = manager.GetExpertsAsync(manager.GetHospitalsAsync().Result.Last().Id).Result.Single();

            // A hospital id the server doesn't know makes creation return false.
            Assert.False(manager.CreateAppointmentAsync(new ConsultationRecord { PatientName = "Ann", CentralHospital = new OrganizationInfo { Id = "none" } }).Result);
            foreach (var (name, day) in new[] { ("Ann", 2), ("Bob", 5) })
            {
                Assert.True(manager.CreateAppointmentAsync(new ConsultationRecord { PatientName = name, PatientID = "P-" + name, AppointmentTime = DateTime.Today.AddDays(day), CentralHospital = hospital }).Result);
            }
            var added = new List<ConsultationRecord>();
            manager.ConsultationRecordsChanged += (s, e) => added.AddRange(e.AddedItems);
            manager.RefreshAppointmentsAsync().Wait();
            // Bob, whose appointment is later and was created second, is reported first, so
            // added[0] is Bob and added[1] is Ann.
            Assert.Equal(new[] { "Bob", "Ann" }, added.Select(r => r.PatientName));
            var ann = manager.GetConsultationRecord(added[1].Id);

            // The expert belongs to another hospital, so arranging is refused; the update handler
            // is attached only after this call, so updated sees only the successful arrange.
            Assert.False(manager.ArrangeConsultationAsync(ann.Id, DateTime.Today.AddDays(9), otherExpert.Id, otherExpert.UserName).Result);
            var updated = new List<ConsultationRecord>();
            manager.ConsultationRecordUpdated += (s, e) => updated.Add(e);
            Assert.True(manager.ArrangeConsultationAsync(ann.Id, DateTime.Today.AddDays(9), experts[0].Id, experts[0].UserName).Result);
            Assert.Equal(ConsultationState.Arranged, ann.State);
            Assert.Equal(experts[0].UserName, ann.ExpertInfo.Name);
            // The event carries the same object GetConsultationRecord returned, so the record is
            // changed in place.
            Assert.Same(ann, updated.Single());

            // Evaluating before the consultation is finished is refused.
            Assert.False(manager.AddConsultationEvaluate(ann.Id, EvaluateGrade.Satisfied, "early").Result);
            // The finish event acts on the selected record, so Ann is selected before it is
            // raised.
            manager.SelectedConsultationRecord = ann;
            manager.RaiseConsultationFinished();
            Assert.Equal(ConsultationState.Complete, ann.State);
            Assert.False(manager.WithDrawConsultationAsync(ann.Id).Result);
            Assert.True(manager.AddConsultationEvaluate(ann.Id, EvaluateGrade.Satisfied, "clear").Result);
            // A second evaluation is refused, and the first feedback ("clear") is what
            // GetEvaluations loads.
            Assert.False(manager.AddConsultationEvaluate(ann.Id, EvaluateGrade.General, "again").Result);
            Assert.True(manager.GetEvaluations().Result);
            Assert.Equal("clear", manager.Evaluations[ann.Id].Feedback);

            var bob = added[0];
            Assert.True(manager.WithDrawConsultationAsync(bob.Id).Result);
            Assert.Equal(ConsultationState.WithDrawn, bob.State);
            added.Clear();
            // With only unevaluated records wanted, Bob (withdrawn, never evaluated) comes back
            // and the evaluated Ann does not.
            manager.EvaluateGrade = EvaluateGrade.NotEvaluate;
            manager.RefreshAppointmentsAsync().Wait();
            Assert.Equal(bob.Id, added.Single().Id);
            added.Clear();
            manager.EvaluateGrade = EvaluateGrade.All;
            manager.AppointmentFilter.Keyword = "P-Ann";
            // Day 9 is the day Ann was arranged for; her appointment was made for day 2, so the
            // date filter here matches the arranged time.
            manager.AppointmentFilter.StartDateTime = manager.AppointmentFilter.EndDateTime = DateTime.Today.AddDays(9);
            manager.RefreshAppointmentsAsync().Wait();
            Assert.Equal(ann.Id, added.Single().Id);

            var reports = new ConsultationReportManager();
            reports.GetReortInfosAsync(ann.Id).Wait();
            Assert.Empty(reports.ConsultationReportInfos);
            Assert.False(new ShareManager().IsCanUseSms);

            // Signing in again on the same client as the nurse; with the filter unchanged, the
            // refresh then reports no added records.
            Assert.Equal(LoginStatus.Success, _cloud.Login("nurse", "other", LoginSource.PC, "c1"));
            added.Clear();
            manager.RefreshAppointmentsAsync().Wait();
            Assert.Empty(added);
        }

        [Fact]
        public void AppointmentCreatedThroughTheAddAppointmentPageOnTheAccountsTerminal()
        {
            Assert.Equal(LoginStatus.Success, _cloud.Login("doctor", "secret", LoginSource.PC, "c1"));
            // The page reads these managers through AppManager.Instance, so they are registered
            // before the page is built.
            AppManager.Instance.RegisterManager<IPlatformManager>(new PlatformManager());
            AppManager.Instance.RegisterManager<IUIManager>(new ConsoleUIManager());
            var accounts = new AccountManager();
            AppManager.Instance.RegisterManager<IAccountManager>(accounts);
            var manager = new RemoteDiagnosisManager();
            AppManager.Instance.RegisterManager<IRemoteDiagnosisManager>(manager);
            var created = new ManualResetEventSlim();
            // The callback sets the event when the page reports the appointment created.
            var page = new AddAppointmentPageViewModel(null, o => created.Set());
            // Newest first; the virtual device is left out.
            Assert.Equal(new[] { "US-0002", "US-0001" }, page.Terminals.Select(t => t.Id));
            var record = page.Record;
            record.Name = "Ann";
            record.Gender = "Female";
            record.Age = "34";
            record.ScanDoctor = "Dr. Wu";
            record.History = "none";
            record.PrimaryDiagnosis = "thyroid nodule";
            record.InspectionItem = page.InspectionItemSource[0];
            // Hospitals arrive asynchronously, so the test waits up to 5 s for both.
            Assert.True(SpinWait.SpinUntil(() => page.Hospitals.Count == 2, 5000));
            record.SelectedHospital = page.Hospitals[1];
            // Choosing a hospital makes the page select an expert asynchronously.
            Assert.True(SpinWait.SpinUntil(() => record.SelectedExpert != null, 5000));

            page.SubmitCommand.Execute(null);
            // Without a terminal, submitting only sets the translated hint and creates nothing.
            Assert.Equal("DeviceModelEmptyHint".Translate(), record.HintText);
            record.SelectedTerminal = page.Terminals[1];
            page.SubmitCommand.Execute(null);
            Assert.True(created.Wait(5000));

            var added = new List<ConsultationRecord>();
            manager.ConsultationRecordsChanged += (s, e) => added.AddRange(e.AddedItems);
            manager.RefreshAppointmentsAsync().Wait();
            var stored = Assert.Single(added);
            // The stored record carries the second hospital (H-02), the expert the page chose
            // (E-03) and the chosen terminal US-0001.
            Assert.Equal(("Ann", "H-02", "E-03", "US-0001"), (stored.PatientName, stored.CentralHospital.Id, stored.ExpertInfo.Id, stored.TerminalInfo.Id));
            // Filtering terminals by "portable" leaves only US-0002.
            accounts.RefreshTerminalsAsync("portable").Wait();
            Assert.Equal("US-0002", Assert.Single(accounts.Terminals).Id);
        }
    }
}
