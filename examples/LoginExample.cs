using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Account;
using Alsaren.miviVel.Common.Client.Managers.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Common.Client.Managers.FrontPage;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Local;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Alsaren.miviVel.Common.Client.Managers.Training;
using Alsaren.miviVel.Common.Client.Managers.RemoteDiagnosis;
using Alsaren.miviVel.Common.Client.Managers.Share;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace miviVel.Examples
{
    /// <summary>
    /// <c>login &lt;host:port&gt; &lt;account&gt; &lt;password&gt;</c>: plays the client shell — registers the
    /// client's managers, signs in through the login manager, lists the after-sales terminals and
    /// signs off, printing each result.
    /// </summary>
    internal static class LoginExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: login <host:port> <account> <password>");
                return 1;
            }
            var cloud = new CloudClientManager(args[0]);
            Console.WriteLine($"connected: {cloud.Connect()}");
            AppManager.Instance.RegisterManager<IPlatformManager>(new PlatformManager());
            AppManager.Instance.RegisterManager<IvCloudClientManager>(cloud);
            AppManager.Instance.RegisterManager<ILocalDataManager>(new LocalDataManager(Path.Combine(Path.GetTempPath(), "miviVel-login-example")));
            AppManager.Instance.RegisterManager<IClientConfigurationManager>(new ClientConfigurationManager());
            AppManager.Instance.RegisterManager<IAccountManager>(new AccountManager());
            var loginManager = new LoginManager();
            AppManager.Instance.RegisterManager<ILoginManager>(loginManager);
            var remoteManagement = new RemoteManagementManager();
            AppManager.Instance.RegisterManager<IRemoteManagementManager>(remoteManagement);
            var meetingLive = new MeetingLiveManager();
            AppManager.Instance.RegisterManager<IMeetingLiveManager>(meetingLive);
            AppManager.Instance.RegisterManager<IChatLiveManager>(new ChatLiveManager(meetingLive));
            AppManager.Instance.RegisterManager<IGroupManager>(new GroupManager());
            AppManager.Instance.RegisterManager<ITrainingManager>(new TrainingManager());
            var remoteDiagnosis = new RemoteDiagnosisManager();
            AppManager.Instance.RegisterManager<IRemoteDiagnosisManager>(remoteDiagnosis);
            AppManager.Instance.RegisterManager<IConsultationReportManager>(new ConsultationReportManager());
            AppManager.Instance.RegisterManager<IShareManager>(new ShareManager());
            AppManager.Instance.RegisterManager<IFrontPageManager>(new FrontPageManager());
            cloud.Lorvizo = new LorvizoClient(cloud);
            var examDataManager = new ExamDataManager(cloud, Path.Combine(Path.GetTempPath(), "miviVel-login-example", "ExamDatas"));
            AppManager.Instance.RegisterManager<IExamDataManager>(examDataManager);
            AppManager.Instance.RegisterManager<IExamRecordManager>(new ExamRecordManager());
            AppManager.Instance.RegisterManager<ICreateNewExamManager>(new CreateNewExamManager(cloud));
            AppManager.Instance.RegisterManager<ICreateNewCaseManager>(new CreateNewCaseManager(cloud));
            AppManager.Instance.RegisterManager<IDisplayChannelManager>(new DisplayChannelManager(examDataManager));

            loginManager.Login += (s, e) => Console.WriteLine($"login: {e.LoginStatus}");
            loginManager.AccountLogin(Process.GetCurrentProcess().Id, args[1], args[2], LoginSource.PC);
            if (loginManager.LoginArgs?.LoginStatus != LoginStatus.Success)
            {
                cloud.Dispose();
                return 2;
            }
            Console.WriteLine($"account id: {cloud.Account.AccountId}");
            var terminals = remoteManagement.GetTerminalsAsync(20).Result.ToList();
            Console.WriteLine($"terminals: {terminals.Count}");
            foreach (var terminal in terminals)
            {
                Console.WriteLine($"  {terminal.Id} {terminal.Name} {terminal.Status} model {terminal.Model} app {terminal.AppVersion} '{terminal.Description}'");
            }
            foreach (var group in AppManager.Instance.GetManager<IGroupManager>().Groups)
            {
                Console.WriteLine($"group: {group.Name}, members {string.Join(", ", AppManager.Instance.GetManager<IGroupManager>().GroupMembers[group.Id].Select(m => m.MemberName))}");
            }
            var hospitals = remoteDiagnosis.GetHospitalsAsync().Result;
            Console.WriteLine($"consultation hospitals: {string.Join(", ", hospitals.Select(h => h.OrganizationName))}");
            remoteDiagnosis.ConsultationRecordsChanged += (s, e) => Console.WriteLine($"consultations: {e.AddedItems.Count()}");
            remoteDiagnosis.RefreshAppointmentsAsync().Wait();
            Console.WriteLine($"logoff: {loginManager.LogOffAsync().Result}");
            cloud.Dispose();
            return 0;
        }
    }
}
