/*
 * Runs the client shell as a console program. It builds the server config and cloud client from
 * the host:port argument and registers each manager with the AppManager singleton. It then signs
 * in by executing the login page's command and waiting for the LoginManager's Login event. After a
 * successful sign-in it prints the account, terminals, groups and consultation hospitals, and
 * refreshes appointments. It writes a report when a template is listed, then logs off and disposes
 * the cloud client. A failed sign-in disposes the client and returns 2.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Common.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Account;
using Alsaren.miviVel.Common.Client.Managers.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Common.Client.Managers.DiagnosisTerm;
using Alsaren.miviVel.Common.Client.Managers.FrontPage;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Local;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Alsaren.miviVel.Common.Client.Managers.Training;
using Alsaren.miviVel.Common.Client.Managers.RemoteDiagnosis;
using Alsaren.miviVel.Common.Client.Managers.Report;
using Alsaren.miviVel.Common.Client.Managers.Share;
using Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Report.Models;

namespace miviVel.Examples
{
    /// <summary>
    /// <c>login &lt;host:port&gt; &lt;account&gt; &lt;password&gt; [template.json]</c>: plays the client shell —
    /// registers the client's managers and its console UI, signs in through the login page, lists
    /// the after-sales terminals, with a report template writes and commits a report in the report
    /// editor, and signs off, printing each result.
    /// </summary>
    internal static class LoginExample
    {
        public static int Run(string[] args)
        {
            // With fewer than three arguments it prints usage and returns 1; a fourth argument,
            // when given, is taken as a template file.
            if (args.Length < 3)
            {
                Console.WriteLine("usage: login <host:port> <account> <password>");
                return 1;
            }
            // The folder name is fixed, so every run shares the same local data, exam data and
            // template folders under the temp path.
            var folder = Path.Combine(Path.GetTempPath(), "miviVel-login-example");
            var serverConfig = new ClientServerConfigManager(args[0]);
            var cloud = new CloudClientManager(serverConfig.ServerAddress);
            // The run goes on whatever Connect returns; its result is only printed.
            Console.WriteLine($"connected: {cloud.Connect()}");
            AppManager.Instance.RegisterManager<IPlatformManager>(new PlatformManager());
            AppManager.Instance.RegisterManager<IUIManager>(new ConsoleUIManager());
            AppManager.Instance.RegisterManager<IClientServerConfigManager>(serverConfig);
            AppManager.Instance.RegisterManager<IvCloudClientManager>(cloud);
            AppManager.Instance.RegisterManager<ILocalDataManager>(new LocalDataManager(folder));
            AppManager.Instance.RegisterManager<IClientConfigurationManager>(new ClientConfigurationManager());
            AppManager.Instance.RegisterManager<IRegisterAccountManager>(new RegisterAccountManager());
            AppManager.Instance.RegisterManager<IAccountManager>(new AccountManager());
            // The LoginManager is kept in a local because its Login event and LoginArgs are read
            // after the login command runs.
            var loginManager = new LoginManager();
            AppManager.Instance.RegisterManager<ILoginManager>(loginManager);
            var remoteManagement = new RemoteManagementManager();
            AppManager.Instance.RegisterManager<IRemoteManagementManager>(remoteManagement);
            var meetingLive = new MeetingLiveManager();
            AppManager.Instance.RegisterManager<IMeetingLiveManager>(meetingLive);
            // The chat manager is built over the same MeetingLiveManager instance that was
            // registered just above.
            AppManager.Instance.RegisterManager<IChatLiveManager>(new ChatLiveManager(meetingLive));
            var groupManager = new GroupManager();
            AppManager.Instance.RegisterManager<IGroupManager>(groupManager);
            AppManager.Instance.RegisterManager<ITrainingManager>(new TrainingManager());
            var remoteDiagnosis = new RemoteDiagnosisManager();
            AppManager.Instance.RegisterManager<IRemoteDiagnosisManager>(remoteDiagnosis);
            AppManager.Instance.RegisterManager<IConsultationReportManager>(new ConsultationReportManager());
            AppManager.Instance.RegisterManager<IShareManager>(new ShareManager());
            AppManager.Instance.RegisterManager<IFrontPageManager>(new FrontPageManager());
            // The Lorvizo client is attached to the cloud client before the exam managers that
            // take the cloud client are created.
            cloud.Lorvizo = new LorvizoClient(cloud);
            var examDataManager = new ExamDataManager(cloud, Path.Combine(folder, "ExamDatas"));
            AppManager.Instance.RegisterManager<IExamDataManager>(examDataManager);
            AppManager.Instance.RegisterManager<IExamRecordManager>(new ExamRecordManager());
            AppManager.Instance.RegisterManager<ICreateNewExamManager>(new CreateNewExamManager(cloud));
            AppManager.Instance.RegisterManager<ICreateNewCaseManager>(new CreateNewCaseManager(cloud));
            // One ExamDataManager instance is both registered and handed to the display channel
            // manager.
            AppManager.Instance.RegisterManager<IDisplayChannelManager>(new DisplayChannelManager(examDataManager));
            var templateStorage = new ReportTemplateDesigner.Managers.ReportTemplateStorage();
            templateStorage.SetUserDefinedFolder(Path.Combine(folder, "DefaultReportTemplate"), Path.Combine(folder, "ReportTemplates"));
            if (args.Length > 3)
            {
                // A given template is loaded and stored before ReportTemplateManager is built over
                // the storage. The report step near the end runs only when that manager lists at
                // least one template.
                templateStorage.Store(ReportTemplateDocument.Load(args[3]));
            }
            var reportTemplateManager = new ReportTemplateManager(templateStorage);
            AppManager.Instance.RegisterManager<IReportTemplateManager>(reportTemplateManager);
            var reportManager = new NewReportManager(reportTemplateManager);
            AppManager.Instance.RegisterManager<INewReportManager>(reportManager);
            AppManager.Instance.RegisterManager<IDiagnosisTermManager>(new DiagnosisTermManager());
            AppManager.Instance.RegisterManager<ISystemManager>(new SystemManager(string.Empty));

            var loggedIn = new ManualResetEventSlim();
            // The handler is attached before LoginCommand executes, so a Login event raised during
            // Execute is still seen.
            loginManager.Login += (s, e) =>
            {
                Console.WriteLine($"login: {e.LoginStatus}");
                loggedIn.Set();
            };
            var loginPage = new LoginPageViewModel { AccountName = args[1], Password = args[2], IsAgreePrivacyPolicyChecked = true };
            loginPage.LoginCommand.Execute(null);
            // The 15-second wait's outcome is not checked here; success is judged from LoginArgs
            // below.
            loggedIn.Wait(TimeSpan.FromSeconds(15));
            // This waits up to 5 seconds for the page to leave its busy state, so the printed
            // Status reflects the finished attempt.
            SpinWait.SpinUntil(() => !loginPage.IsBusy, 5000);
            Console.WriteLine($"login page: {loginPage.Status}");
            // A null LoginArgs, meaning no Login event arrived, counts as a failure just as a
            // non-success status does.
            if (loginManager.LoginArgs?.LoginStatus != LoginStatus.Success)
            {
                cloud.Dispose();
                return 2;
            }
            Console.WriteLine($"account id: {cloud.Account.AccountId}");
            // Result blocks until the terminals arrive; ToList lets the count and the loop use one
            // enumeration.
            var terminals = remoteManagement.GetTerminalsAsync(20).Result.ToList();
            Console.WriteLine($"terminals: {terminals.Count}");
            foreach (var terminal in terminals)
            {
                Console.WriteLine($"  {terminal.Id} {terminal.Name} {terminal.Status} model {terminal.Model} app {terminal.AppVersion} '{terminal.Description}'");
            }
            foreach (var group in groupManager.Groups)
            {
                // GroupMembers is indexed by each group's Id, so every listed group needs a member
                // entry.
                Console.WriteLine($"group: {group.Name}, members {string.Join(", ", groupManager.GroupMembers[group.Id].Select(m => m.MemberName))}");
            }
            var hospitals = remoteDiagnosis.GetHospitalsAsync().Result;
            Console.WriteLine($"consultation hospitals: {string.Join(", ", hospitals.Select(h => h.OrganizationName))}");
            // The handler is attached before the refresh, so it prints the added-item count raised
            // by that refresh.
            remoteDiagnosis.ConsultationRecordsChanged += (s, e) => Console.WriteLine($"consultations: {e.AddedItems.Count()}");
            remoteDiagnosis.RefreshAppointmentsAsync().Wait();
            if (reportTemplateManager.ReportTemplates.Any())
            {
                WriteReport(reportManager);
            }
            // On the success path, log-off happens before the cloud client is disposed.
            Console.WriteLine($"logoff: {loginManager.LogOffAsync().Result}");
            cloud.Dispose();
            return 0;
        }
    
        /// <summary>
        /// Opens the report editor on a new report of an exam, writes its description, commits it
        /// and prints the exam's reports as the server holds them.
        /// </summary>
        private static void WriteReport(NewReportManager reportManager)
        {
            var exam = new Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.ExamRecord { Id = "example-exam", PatientName = "Li Lei" };
            // The editor opens a new report for an exam record built locally with a fixed Id.
            var editor = new NewReportEditorPageViewModel(exam);
            // This waits up to 5 seconds for the editor to finish loading before
            // ReportInfo.Template is read.
            System.Threading.SpinWait.SpinUntil(() => !editor.IsBusy, 5000);
            Console.WriteLine($"report template: {editor.ReportInfo.Template.Name}");
            editor.ReportDescription.Value = "Liver of normal size and echo.";
            editor.CommitCommand.Execute(null);
            // Commit is treated as done once ReportData becomes null, waiting at most 5 seconds,
            // before the server's reports for the exam are fetched.
            System.Threading.SpinWait.SpinUntil(() => reportManager.ReportData == null, 5000);
            foreach (var report in reportManager.GetServerReports(exam.Id).Result)
            {
                // Each report's element values are read by tag, the patient name and the
                // description.
                Console.WriteLine($"report {report.Id} of {exam.Id}: {report.ElementValues[ElementTag.PatientName].GetValue()}, '{report.ElementValues[ElementTag.ReportDescription].GetValue()}'");
            }
        }
    }
}
