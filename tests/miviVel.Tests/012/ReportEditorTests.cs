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
using ReportTemplateStorage = ReportTemplateDesigner.Managers.ReportTemplateStorage;
using Xunit;

namespace miviVel.Tests._012
{
    [Collection("AppManager")]
    public class ReportEditorTests
    {
        [Fact]
        public void NewReportIsFilledCommittedToTheServerAndReopened()
        {
            var folder = Path.Combine(Path.GetTempPath(), "m4-" + Guid.NewGuid().ToString("N"));
            var storage = new ReportTemplateStorage();
            storage.SetUserDefinedFolder(Path.Combine(folder, "default"), Path.Combine(folder, "user"));
            var template = new ReportTemplateDocument { Name = "Liver" };
            var paragraph = new Paragraph(template);
            paragraph.AddElement(new InputText(paragraph) { Tag = ElementTag.ReportDescription });
            template.AddBlock(paragraph);
            storage.Store(template);

            using (var server = miviVelServer.Program.Start(0, folder))
            using (var cloud = new CloudClientManager("127.0.0.1:" + server.Port))
            {
                Assert.True(cloud.Connect());
                var reports = new NewReportManager(new ReportTemplateManager(storage));
                AppManager.Instance.RegisterManager<IvCloudClientManager>(cloud);
                AppManager.Instance.RegisterManager<IPlatformManager>(new PlatformManager(LoginSource.Auto) { AccountIdFolder = folder });
                AppManager.Instance.RegisterManager<ISystemManager>(new SystemManager("[Display]\nAIDiagnosis=Bool:false"));
                AppManager.Instance.RegisterManager<IAccountManager>(new AccountManager());
                AppManager.Instance.RegisterManager<ILocalDataManager>(new LocalDataManager(Path.Combine(folder, "local")));
                AppManager.Instance.RegisterManager<IExamDataManager>(new ExamDataManager(cloud, Path.Combine(folder, "ExamDatas")));
                AppManager.Instance.RegisterManager<IReportTemplateManager>(new ReportTemplateManager(storage));
                AppManager.Instance.RegisterManager<IDiagnosisTermManager>(new DiagnosisTermManager());
                AppManager.Instance.RegisterManager<INewReportManager>(reports);
                var exam = new ExamRecord { Id = "E1", PatientName = "Li Lei" };

                var editor = new NewReportEditorPageViewModel(exam);
                Assert.True(SpinWait.SpinUntil(() => !editor.IsBusy && editor.CustomTagsTrees.Count == 2, 5000));
                Assert.Equal("Liver", editor.SelectedReportTemplate.Name);
                Assert.Single(editor.Blocks);
                editor.ReportInfo.ElementValues[ElementTag.ReportDescription].SetValue("Liver of normal size.");
                editor.CustomTagsTrees[0].Children[0].IsChecked = true;
                editor.CommitCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => reports.ReportData == null, 5000));

                var saved = Assert.Single(reports.GetServerReports("E1").Result);
                Assert.Equal(editor.ReportInfo.Id, saved.Id);
                Assert.Equal("Liver", saved.Template.Name);
                Assert.Equal("Liver of normal size.", saved.ElementValues[ElementTag.ReportDescription].GetValue());
                Assert.Equal("Li Lei", saved.ElementValues[ElementTag.PatientName].GetValue());
                Assert.Equal(new[] { "Normal" }, saved.CustomTagList);

                var reopened = new NewReportEditorPageViewModel(exam, saved);
                Assert.Equal("Liver of normal size.", reopened.ReportInfo.ElementValues[ElementTag.ReportDescription].GetValue());
            }
            Directory.Delete(folder, true);
        }
    }
}
