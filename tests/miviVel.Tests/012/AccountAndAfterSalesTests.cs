using System;
using System.IO;
using System.Linq;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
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

namespace miviVel.Tests._012
{
    [Collection("AppManager")]
    public class AccountAndAfterSalesTests : ServerTestBase
    {
        private readonly LocalDataManager _localData;
        private readonly LoginManager _login;

        public AccountAndAfterSalesTests() : base("doctor:secret")
        {
            _localData = new LocalDataManager(Path.Combine(_folder, "local"));
            AppManager.Instance.RegisterManager<IPlatformManager>(new PlatformManager());
            AppManager.Instance.RegisterManager<ILocalDataManager>(_localData);
            AppManager.Instance.RegisterManager<IClientConfigurationManager>(new ClientConfigurationManager());
            AppManager.Instance.RegisterManager<IAccountManager>(new AccountManager());
            _login = new LoginManager();
        }

        [Fact]
        public void LoginWrongPasswordAndLogOff()
        {
            _login.AccountLogin(7, "doctor", "wrong", LoginSource.PC);
            Assert.Equal(LoginStatus.AccountNamePasswordNotCorrect, _login.LoginArgs.LoginStatus);
            Assert.Null(_cloud.Account);

            _login.AccountLogin(7, "doctor", "secret", LoginSource.PC);
            Assert.Equal(LoginStatus.Success, _login.LoginArgs.LoginStatus);
            var profile = Assert.Single(_localData.AccountProfileConfig.AccountProfileItem.Profiles);
            Assert.Equal(_cloud.Account.AccountId, profile.AccountId);
            Assert.Equal("doctor", profile.AccountName);

            LogOffArgs logoff = null;
            _login.Logoff += (s, e) => logoff = e;
            Assert.Equal(LogoffStatus.Success, _login.LogOffAsync(removeProfile: true).Result);
            Assert.Equal(LogoffStatus.Success, logoff.Status);
            Assert.Null(_cloud.Account);
            Assert.Null(_login.LoginArgs);
            Assert.Empty(_localData.Get<Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AccountProfileConfig>().AccountProfileItem.Profiles);
        }

        [Fact]
        public void RegisterWithVerifyCodeThenRecoverPassword()
        {
            var register = new RegisterAccountManager();
            Assert.Equal(RegistAccountStatus.Success, register.SendVerifyCodeAsync("13800000000").Result);
            Assert.Equal(RegistAccountStatus.WrongVerifyCode, register.RegistAccountAsync("13800000000", "000000", "nurse", "first").Result);
            Assert.Equal(RegistAccountStatus.Success, register.RegistAccountAsync("13800000000", miviVelServer.AccountService.VerifyCode, "nurse", "first").Result);
            Assert.Equal(RegistAccountStatus.AccountExists, register.SendVerifyCodeAsync("13800000000").Result);

            Assert.Equal(RecoverPasswordStatus.AccountNotExist, register.SendRecoverPasswordVerifyCode("13900000000").Result);
            Assert.Equal(RecoverPasswordStatus.Success, register.SendRecoverPasswordVerifyCode("13800000000").Result);
            Assert.Equal(RecoverPasswordStatus.Success, register.RecoverPassword("13800000000", miviVelServer.AccountService.VerifyCode, "second").Result);

            _login.AccountLogin(7, "nurse", "first", LoginSource.PC);
            Assert.Equal(LoginStatus.AccountNamePasswordNotCorrect, _login.LoginArgs.LoginStatus);
            _login.AccountLogin(7, "nurse", "second", LoginSource.PC);
            Assert.Equal(LoginStatus.Success, _login.LoginArgs.LoginStatus);
        }

        [Fact]
        public void ListSearchConnectAndPushPatchToTerminals()
        {
            _login.AccountLogin(7, "doctor", "secret", LoginSource.PC);
            var remote = new RemoteManagementManager();

            var first = remote.GetTerminalsAsync(2).Result.ToList();
            Assert.Equal(new[] { "T-0001", "T-0002" }, first.Select(t => t.Id));
            Assert.Equal("3.4.5", first[0].AppVersion);
            Assert.Equal("1.2.0", first[0].OsVersion);

            Assert.Equal("T-0003", Assert.Single(remote.GetTerminalsByKeyWordAsync(10, "cardio").Result).Id);
            Assert.Equal("T-0002", Assert.Single(remote.GetTerminalsByKeyWordAsync(10, "germany").Result).Id);
            Assert.Equal(1, remote.MatchTerminalCount());

            Assert.Equal(RmTerminalStatus.TerminalBusy, remote.SendConnectRequestAsync("T-0002").Result);
            Assert.Equal(RmTerminalStatus.Success, remote.SendConnectRequestAsync("T-0001").Result);
            remote.UpdateConnectTerminal("T-0001", true);
            Assert.True(remote.GetTerminalsAsync(1).Result.Single().IsConnected);

            Assert.Equal(RmTerminalStatus.Success, remote.SendPushPatchRequest(new[] { "T-0001", "T-0003" }, "token-1", "patch-1").Result);
            Assert.Equal(RmTerminalStatus.UnknownError, remote.SendPushPatchRequest(new[] { "T-9999" }, "token-1", "patch-1").Result);
            Assert.Equal(CheckPatchResult.FileNotExist, remote.CheckPatchAsync("T-0001", "token-1").Result);
        }

        [Fact]
        public void PatchLibraryUploadsListsAndRefusesADuplicatedName()
        {
            using (var storage = new VodHttpServer.VodServer(TestPorts.FreePort(), Path.Combine(_folder, "storage")))
            {
                _cloud.MessageCenter = new MessageCenter(storage.Url, _cloud.GetStorageAuthorization);
                _login.AccountLogin(7, "doctor", "secret", LoginSource.PC);
                var file = Path.Combine(_folder, "fix.zip");
                File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
                var patch = new PatchInfo { PatchName = "fix-1", MinVersion = "1.0", MaxVersion = "3.5.0", Description = "fix", FilePath = file, Size = 4 };

                Assert.Equal(UploadPatchResult.Successful, _cloud.AfterSales.UploadPatch(patch));
                Assert.Equal(UploadPatchResult.DuplicatedName, _cloud.AfterSales.UploadPatch(patch));
                var listed = Assert.Single(_cloud.AfterSales.GetPatches("fix").Result);
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(storage.PathOf(Path.Combine("storage", Path.GetFileName(listed.FileToken)))));

                var remote = new RemoteManagementManager();
                Assert.Equal(CheckPatchResult.OK, remote.CheckPatchAsync("T-0001", listed.FileToken).Result);
                // Terminal T-0001 runs 3.4.5, older than the patch's 3.5.0; T-0002 runs 2.0.1 too.
                Assert.Equal("fix-1", Assert.Single(remote.GetPatchesAsync(remote.GetTerminalsAsync(1).Result).Result).PatchName);
                Assert.True(_cloud.AfterSales.RemovePatches(listed.Id).Result);
                Assert.Empty(_cloud.AfterSales.GetPatches(string.Empty).Result);
            }
        }
    }
}
