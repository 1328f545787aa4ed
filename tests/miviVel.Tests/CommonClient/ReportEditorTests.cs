/*
 * Tests the new-report editor view model against the server from ServerTestBase. The constructor
 * stores a one-paragraph "Liver" template with a description input in a template storage inside
 * the test folder. It then registers every manager the editor reaches through AppManager, with AI
 * diagnosis turned off. One test fills, commits and reopens a report and checks what the server
 * saved. The other shows a closed draft coming back as the same object for its exam, and a commit
 * that fails while the server is down leaving the report pending and the editor usable.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Account;
using Alsaren.miviVel.Common.Client.Managers.DiagnosisTerm;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Local;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Alsaren.miviVel.Common.Client.Managers.Report;
using Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Report.Models;
using Xunit;
using ReportTemplateStorage = ReportTemplateDesigner.Managers.ReportTemplateStorage;

namespace miviVel.Tests.CommonClient
{
    [Collection("AppManager")]
    public class ReportEditorTests : ServerTestBase
    {
        /// <summary>
        /// The same instance is registered as INewReportManager, so the tests can watch its
        /// ReportData.
        /// </summary>
        private readonly NewReportManager _reports;
        /// <summary>
        /// The patient name here is expected in the saved report although the test never types it.
        /// </summary>
        private readonly ExamRecord _exam = new ExamRecord { Id = "E1", PatientName = "Li Lei" };

        public ReportEditorTests()
        {
            var storage = new ReportTemplateStorage();
            // Both template folders lie inside _folder, so the base class's Dispose removes them.
            storage.SetUserDefinedFolder(Path.Combine(_folder, "default"), Path.Combine(_folder, "user"));
            var template = new ReportTemplateDocument { Name = "Liver" };
            var paragraph = new Paragraph(template);
            paragraph.AddElement(new InputText(paragraph) { Tag = ElementTag.ReportDescription });
            template.AddBlock(paragraph);
            storage.Store(template);

            _reports = new NewReportManager(new ReportTemplateManager(storage));
            AppManager.Instance.RegisterManager<IPlatformManager>(new PlatformManager(LoginSource.Auto) { AccountIdFolder = _folder });
            AppManager.Instance.RegisterManager<ISystemManager>(new SystemManager("[Display]\nAIDiagnosis=Bool:false"));
            AppManager.Instance.RegisterManager<IAccountManager>(new AccountManager());
            AppManager.Instance.RegisterManager<IUIManager>(new ConsoleUIManager());
            AppManager.Instance.RegisterManager<ILocalDataManager>(new LocalDataManager(Path.Combine(_folder, "local")));
            AppManager.Instance.RegisterManager<IExamDataManager>(new ExamDataManager(_cloud, Path.Combine(_folder, "ExamDatas")));
            AppManager.Instance.RegisterManager<IReportTemplateManager>(new ReportTemplateManager(storage));
            AppManager.Instance.RegisterManager<IDiagnosisTermManager>(new DiagnosisTermManager());
            AppManager.Instance.RegisterManager<INewReportManager>(_reports);
        }

        [Fact]
        public void NewReportIsFilledCommittedToTheServerAndReopened()
        {
            var editor = OpenEditor();
            Assert.Equal("Liver", editor.SelectedReportTemplate.Name);
            Assert.Single(editor.Blocks);
            editor.ReportInfo.ElementValues[ElementTag.ReportDescription].SetValue("Liver of normal size.");
            // Checking the first child of the first tag tree is what makes CustomTagList hold
            // "Normal" below.
            editor.CustomTagsTrees[0].Children[0].IsChecked = true;
            editor.CommitCommand.Execute(null);
            // ReportData returning to null marks the commit as done; the test polls for it for up
            // to 5 s.
            Assert.True(SpinWait.SpinUntil(() => _reports.ReportData == null, 5000));

            var saved = Assert.Single(_reports.GetServerReports("E1").Result);
            Assert.Equal(editor.ReportInfo.Id, saved.Id);
            Assert.Equal("Liver", saved.Template.Name);
            Assert.Equal("Liver of normal size.", saved.ElementValues[ElementTag.ReportDescription].GetValue());
            Assert.Equal("Li Lei", saved.ElementValues[ElementTag.PatientName].GetValue());
            Assert.Equal(new[] { "Normal" }, saved.CustomTagList);

            var reopened = OpenEditor(saved);
            Assert.Equal("Liver of normal size.", reopened.ReportInfo.ElementValues[ElementTag.ReportDescription].GetValue());
        }

        [Fact]
        public void ClosedDraftIsKeptForItsExamAndAFailedCommitKeepsTheEditorOpen()
        {
            var editor = OpenEditor();
            editor.ReportInfo.ElementValues[ElementTag.ReportDescription].SetValue("draft");
            editor.CloseCommand.Execute(null);
            Assert.Null(_reports.ReportData);

            var reopened = OpenEditor();
            // The reopened editor gets the kept draft object itself, not a copy.
            Assert.Same(editor.ReportInfo, reopened.ReportInfo);
            // With the server disposed, the next commit cannot reach it.
            _server.Dispose();
            reopened.CommitCommand.Execute(null);
            // CommitCommand becoming enabled again marks the failed commit as over; the test waits
            // up to 15 s.
            Assert.True(SpinWait.SpinUntil(() => reopened.CommitCommand.IsEnabled, 15000));
            // After the failure the manager still holds the report as pending.
            Assert.Same(reopened.ReportInfo, _reports.ReportData.NewReportInfo);
        }

        private NewReportEditorPageViewModel OpenEditor(ReportInfo reportInfo = null)
        {
            var editor = new NewReportEditorPageViewModel(_exam, reportInfo);
            // The editor loads asynchronously; it counts as ready once it is no longer busy and
            // both tag trees are present.
            Assert.True(SpinWait.SpinUntil(() => !editor.IsBusy && editor.CustomTagsTrees.Count == 2, 5000));
            return editor;
        }
    }
}
