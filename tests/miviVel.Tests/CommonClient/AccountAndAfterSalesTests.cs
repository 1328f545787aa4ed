/*
 * Exercises the client's account and after-sales managers end to end against the test server,
 * which ServerTestBase seeds with the single account doctor/secret. The tests cover password login
 * and log-off, registration and password recovery through their page view models, account locking
 * on the all-in-one configuration, and offline sign-in after the server is disposed. They also
 * cover terminal listing, search, connect and patch push, plus patch upload to a separate storage
 * server. The constructor registers platform, local data, client configuration and account
 * managers on the shared AppManager singleton, and only then creates the LoginManager. Individual
 * tests register further managers before building the pages they drive. Page commands finish
 * asynchronously, so tests poll page Status, IsBusy or Result with SpinWait.SpinUntil and a
 * timeout instead of reading results at once.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Common.ViewModels;
using Alsaren.miviVel.Common.Client.Common.ViewModels.RecoverPassword;
using Alsaren.miviVel.Common.Client.Common.ViewModels.RegisterAccount;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Account;
using Alsaren.miviVel.Common.Client.Managers.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;
using Alsaren.miviVel.Common.Client.Managers.Local;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.RegisterAccount;
using Xunit;

namespace miviVel.Tests.CommonClient
{
    /// <summary>
    /// xUnit runs tests of the same named collection one at a time, which these tests need because
    /// each one registers managers on the process-wide AppManager.Instance.
    /// </summary>
    [Collection("AppManager")]
    public class AccountAndAfterSalesTests : ServerTestBase
    {
        /// <summary>
        /// Profile store rooted in a "local" subfolder of the per-test temporary folder, kept in a
        /// field so tests can inspect the saved account profiles after login and log-off.
        /// </summary>
        private readonly LocalDataManager _localData;
        private readonly LoginManager _login;

        /// <summary>
        /// Seeds the server with one account, name doctor and password secret, which every test
        /// here logs in as, recovers or collides with.
        /// </summary>
        public AccountAndAfterSalesTests() : base("doctor:secret")
        {
            _localData = new LocalDataManager(Path.Combine(_folder, "local"));
            AppManager.Instance.RegisterManager<IPlatformManager>(new PlatformManager());
            AppManager.Instance.RegisterManager<ILocalDataManager>(_localData);
            AppManager.Instance.RegisterManager<IClientConfigurationManager>(new ClientConfigurationManager());
            AppManager.Instance.RegisterManager<IAccountManager>(new AccountManager());
            // Created only after the managers above are registered; it is not registered itself
            // here, so tests that drive it through a page register it as ILoginManager.
            _login = new LoginManager();
        }

        [Fact]
        public void LoginWrongPasswordAndLogOff()
        {
            // A wrong password reports AccountNamePasswordNotCorrect and leaves the cloud client
            // without an account, so a failed login opens no session.
            _login.AccountLogin(7, "doctor", "wrong", LoginSource.PC);
            Assert.Equal(LoginStatus.AccountNamePasswordNotCorrect, _login.LoginArgs.LoginStatus);
            Assert.Null(_cloud.Account);

            // The correct password succeeds and stores exactly one local profile, whose id and
            // name match the account the cloud client now holds.
            _login.AccountLogin(7, "doctor", "secret", LoginSource.PC);
            Assert.Equal(LoginStatus.Success, _login.LoginArgs.LoginStatus);
            var profile = Assert.Single(_localData.AccountProfileConfig.AccountProfileItem.Profiles);
            Assert.Equal(_cloud.Account.AccountId, profile.AccountId);
            Assert.Equal("doctor", profile.AccountName);

            // Captures the Logoff event arguments so the test can check that the event carries the
            // same status the returned task gives.
            LogOffArgs logoff = null;
            _login.Logoff += (s, e) => logoff = e;
            // With removeProfile set, log-off clears the cloud account and LoginArgs, and also
            // deletes the saved profile.
            Assert.Equal(LogoffStatus.Success, _login.LogOffAsync(removeProfile: true).Result);
            Assert.Equal(LogoffStatus.Success, logoff.Status);
            Assert.Null(_cloud.Account);
            Assert.Null(_login.LoginArgs);
            // Reads the profile config through the generic Get accessor; its list must be empty
            // after a log-off with removeProfile.
            Assert.Empty(_localData.Get<Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AccountProfileConfig>().AccountProfileItem.Profiles);
        }

        [Fact]
        public void RegisterThroughTheRegisterPageThenTheLoginPageSignsIn()
        {
            AppManager.Instance.RegisterManager<IUIManager>(new ConsoleUIManager());
            AppManager.Instance.RegisterManager<ILoginManager>(_login);
            AppManager.Instance.RegisterManager<IRegisterAccountManager>(new RegisterAccountManager());
            // The login page is created before registration and is never commanded directly; it
            // has to reach Success by itself once the registration is submitted.
            var loginPage = new LoginPageViewModel { IsAgreePrivacyPolicyChecked = true };
            var page = new RegisterAccountPageViewModel { RegistInfo = "doctor" };
            // "doctor" is an existing account, so requesting a verify code for it reports
            // AccountExists.
            Run(page, page.SendVerifyCodeCommand);
            Assert.Equal(RegistAccountStatus.AccountExists, page.Status);

            // A RegistInfo that no account uses gets a code sent, and the status is Success.
            page.RegistInfo = "13800000000";
            Run(page, page.SendVerifyCodeCommand);
            Assert.Equal(RegistAccountStatus.Success, page.Status);
            page.AccountName = "nurse";
            page.Password = "first";
            // Any code other than the one the server issued is refused: the status is
            // WrongVerifyCode, the page stays open and no account is signed in.
            page.VerifyCode = "000000";
            Run(page, page.SubmitCommand);
            Assert.Equal(RegistAccountStatus.WrongVerifyCode, page.Status);
            Assert.False(page.IsClosed);
            Assert.Null(_cloud.Account);

            // The server's AccountService exposes the code it issued, which lets the test submit
            // the right one.
            page.VerifyCode = miviVelServer.AccountService.VerifyCode;
            Run(page, page.SubmitCommand);
            // A correct submit closes the modal with Submit, and within 10 s the login page signs
            // in as the newly registered "nurse".
            Assert.Equal(ModalPageResult.Submit, page.Result);
            Assert.True(SpinWait.SpinUntil(() => loginPage.Status == LoginPageViewModel.LoginProccessStatus.Success, 10000));
            Assert.Equal("nurse", _cloud.Account.AccountName);
        }

        [Fact]
        public void RecoverPasswordThroughItsPage()
        {
            // The manager instance is kept so the test can count RecoverPasswordSuccessful events.
            var register = new RegisterAccountManager();
            AppManager.Instance.RegisterManager<IRegisterAccountManager>(register);
            var recovered = 0;
            register.RecoverPasswordSuccessful += (s, e) => recovered++;
            // Recovery for a RegistInfo that belongs to no account reports AccountNotExist.
            var page = new RecoverPasswordPageViewModel { RegistInfo = "13900000000" };
            Run(page, page.SendVerifyCodeCommand);
            Assert.Equal(RecoverPasswordStatus.AccountNotExist, page.Status);

            page.RegistInfo = "doctor";
            Run(page, page.SendVerifyCodeCommand);
            Assert.Equal(RecoverPasswordStatus.Success, page.Status);
            page.Password = "second";
            // A wrong code is refused with WrongVerifyCode before the correct one is tried.
            page.VerifyCode = "000000";
            Run(page, page.SubmitCommand);
            Assert.Equal(RecoverPasswordStatus.WrongVerifyCode, page.Status);
            page.VerifyCode = miviVelServer.AccountService.VerifyCode;
            Run(page, page.SubmitCommand);
            // The correct code closes the page with Submit and raises RecoverPasswordSuccessful
            // exactly once.
            Assert.Equal(ModalPageResult.Submit, page.Result);
            Assert.Equal(1, recovered);

            // The old password now fails and the new one succeeds, so the recovery changed the
            // password on the server.
            _login.AccountLogin(7, "doctor", "secret", LoginSource.PC);
            Assert.Equal(LoginStatus.AccountNamePasswordNotCorrect, _login.LoginArgs.LoginStatus);
            _login.AccountLogin(7, "doctor", "second", LoginSource.PC);
            Assert.Equal(LoginStatus.Success, _login.LoginArgs.LoginStatus);
        }

        [Fact]
        public void ThreeWrongPasswordsLockTheTypedAccountOnTheAllInOneVersion()
        {
            ((ClientConfigurationManager)AppManager.Instance.GetManager<IClientConfigurationManager>()).IsAllInOneVersion = true;
            // For the all-in-one configuration this test also registers a
            // ClientServerConfigManager that points at the running server's port.
            AppManager.Instance.RegisterManager<IClientServerConfigManager>(new ClientServerConfigManager("127.0.0.1:" + _server.Port));
            AppManager.Instance.RegisterManager<IUIManager>(new ConsoleUIManager());
            AppManager.Instance.RegisterManager<ILoginManager>(_login);
            AppManager.Instance.RegisterManager<IRegisterAccountManager>(new RegisterAccountManager());
            // The account name is typed together with a wrong password, and each of the three
            // attempts below uses the same page.
            var page = new LoginPageViewModel { IsAgreePrivacyPolicyChecked = true, AccountName = "doctor", Password = "wrong" };
            for (var i = 0; i < 3; i++)
            {
                // Status is reset to Idle before each attempt, so the wait sees this attempt's
                // WrongPassword and not the previous one.
                page.Status = LoginPageViewModel.LoginProccessStatus.Idle;
                page.LoginCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => page.Status == LoginPageViewModel.LoginProccessStatus.WrongPassword, 10000));
            }
            // Three WrongPassword results in a row leave the page Locked.
            Assert.True(page.Locked);

            // The next start: the account name is typed, not picked from the saved profiles.
            var next = new LoginPageViewModel { AccountName = "doctor" };
            // A fresh page given only the same name is already Locked, so the lock outlives the
            // page instance that caused it.
            Assert.True(next.Locked);
        }

        [Fact]
        public void WithTheServerDownTheSavedAutoLoginAccountSignsInOffline()
        {
            AppManager.Instance.RegisterManager<IUIManager>(new ConsoleUIManager());
            AppManager.Instance.RegisterManager<ILoginManager>(_login);
            AppManager.Instance.RegisterManager<IRegisterAccountManager>(new RegisterAccountManager());
            // The first login runs online with IsAutoLogin set and must reach Success.
            var page = new LoginPageViewModel { IsAgreePrivacyPolicyChecked = true, AccountName = "doctor", Password = "secret", IsAutoLogin = true };
            page.LoginCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => page.Status == LoginPageViewModel.LoginProccessStatus.Success, 10000));

            // Disposing the server drops the connection; waiting until IsConnected is false makes
            // the second login find the server down.
            _server.Dispose();
            Assert.True(SpinWait.SpinUntil(() => !_cloud.IsConnected, 5000));
            page.LoginCommand.Execute(null);
            // With the server down, the page closes with Cancel and the login status is
            // OffLineSuccessful rather than Success.
            Assert.True(SpinWait.SpinUntil(() => page.Result == ModalPageResult.Cancel, 5000));
            Assert.Equal(LoginStatus.OffLineSuccessful, _login.LoginArgs.LoginStatus);
        }

        /// <summary>Runs a page's command and waits until the page is no longer busy with it.</summary>
        private static void Run(BasePageViewModel page, System.Windows.Input.ICommand command)
        {
            // Commands complete asynchronously; IsBusy turning false is the completion signal, and
            // the 10 s timeout fails the test instead of hanging it.
            command.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => !page.IsBusy, 10000));
        }

        [Fact]
        public void ListSearchConnectAndPushPatchToTerminals()
        {
            // The test logs in before creating RemoteManagementManager, which takes no arguments.
            _login.AccountLogin(7, "doctor", "secret", LoginSource.PC);
            var remote = new RemoteManagementManager();

            // A page size of 2 returns T-0001 and T-0002 in that order; T-0001 reports AppVersion
            // 3.4.5 and OsVersion 1.2.0.
            var first = remote.GetTerminalsAsync(2).Result.ToList();
            Assert.Equal(new[] { "T-0001", "T-0002" }, first.Select(t => t.Id));
            Assert.Equal("3.4.5", first[0].AppVersion);
            Assert.Equal("1.2.0", first[0].OsVersion);

            // Each keyword search matches one terminal, "cardio" giving T-0003 and "germany"
            // T-0002, and MatchTerminalCount is then 1.
            Assert.Equal("T-0003", Assert.Single(remote.GetTerminalsByKeyWordAsync(10, "cardio").Result).Id);
            Assert.Equal("T-0002", Assert.Single(remote.GetTerminalsByKeyWordAsync(10, "germany").Result).Id);
            Assert.Equal(1, remote.MatchTerminalCount());

            // T-0002 refuses a connect request as TerminalBusy while T-0001 accepts;
            // UpdateConnectTerminal then marks T-0001 connected in the next listing.
            Assert.Equal(RmTerminalStatus.TerminalBusy, remote.SendConnectRequestAsync("T-0002").Result);
            Assert.Equal(RmTerminalStatus.Success, remote.SendConnectRequestAsync("T-0001").Result);
            remote.UpdateConnectTerminal("T-0001", true);
            Assert.True(remote.GetTerminalsAsync(1).Result.Single().IsConnected);

            // A push to known terminals succeeds, a push to an unknown id alone gives
            // UnknownError, and checking a token that was never uploaded gives FileNotExist.
            Assert.Equal(RmTerminalStatus.Success, remote.SendPushPatchRequest(new[] { "T-0001", "T-0003" }, "token-1", "patch-1").Result);
            Assert.Equal(RmTerminalStatus.UnknownError, remote.SendPushPatchRequest(new[] { "T-9999" }, "token-1", "patch-1").Result);
            Assert.Equal(CheckPatchResult.FileNotExist, remote.CheckPatchAsync("T-0001", "token-1").Result);
        }

        [Fact]
        public void PatchLibraryUploadsListsAndRefusesADuplicatedName()
        {
            // Starts a storage server on a free port over a "storage" subfolder; the using block
            // disposes it when the test ends.
            using (var storage = new VodHttpServer.VodServer(TestPorts.FreePort(), Path.Combine(_folder, "storage")))
            {
                // Points the cloud client's MessageCenter at that storage server, with
                // GetStorageAuthorization supplying authorization, before the login.
                _cloud.MessageCenter = new MessageCenter(storage.Url, _cloud.GetStorageAuthorization);
                _login.AccountLogin(7, "doctor", "secret", LoginSource.PC);
                var file = Path.Combine(_folder, "fix.zip");
                File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
                // The file holds 4 bytes and Size matches that length; MaxVersion 3.5.0 is what
                // the terminal patch match below is measured against.
                var patch = new PatchInfo { PatchName = "fix-1", MinVersion = "1.0", MaxVersion = "3.5.0", Description = "fix", FilePath = file, Size = 4 };

                Assert.Equal(UploadPatchResult.Successful, _cloud.AfterSales.UploadPatch(patch));
                // Uploading a patch whose PatchName already exists is refused with DuplicatedName.
                Assert.Equal(UploadPatchResult.DuplicatedName, _cloud.AfterSales.UploadPatch(patch));
                // The name filter finds the one uploaded patch, and the file named by its
                // FileToken in storage holds the same 4 bytes.
                var listed = Assert.Single(_cloud.AfterSales.GetPatches("fix").Result);
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(storage.PathOf(Path.Combine("storage", Path.GetFileName(listed.FileToken)))));

                var remote = new RemoteManagementManager();
                // Checking with the real token gives OK, unlike the FileNotExist that an unknown
                // token gives.
                Assert.Equal(CheckPatchResult.OK, remote.CheckPatchAsync("T-0001", listed.FileToken).Result);
                // Terminal T-0001 runs 3.4.5, older than the patch's 3.5.0; T-0002 runs 2.0.1 too.
                Assert.Equal("fix-1", Assert.Single(remote.GetPatchesAsync(remote.GetTerminalsAsync(1).Result).Result).PatchName);
                // After removal by id, even the empty filter, which lists all patches, finds
                // nothing.
                Assert.True(_cloud.AfterSales.RemovePatches(listed.Id).Result);
                Assert.Empty(_cloud.AfterSales.GetPatches(string.Empty).Result);
            }
        }
    }
}
