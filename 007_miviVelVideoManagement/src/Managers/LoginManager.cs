/*
 * Signs accounts in and out through the registered client manager and keeps saved account profiles
 * in a JSON file next to the executable. The profile file is read once in the constructor. Each
 * saving login, password change or profile removal rewrites the whole file. Login work runs on a
 * thread-pool task and ends by raising the Login event from that thread, while logoff raises
 * Logoff from a finally block. The event argument types carry results to listeners, and the upload
 * arguments also derive a per-account temp file path.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Text;

using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;

using miviVel.Video.Management.Helpers;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace miviVel.Video.Management.Managers
{
    public class LoginArgs : EventArgs
    {
        public LoginStatus LoginStatus { get; }

        public bool IsOffLine { get; }

        public LoginArgs(bool isOffLine, LoginStatus loginStatus)
        {
            IsOffLine = isOffLine;
            LoginStatus = loginStatus;
        }
    }

    public class LogOffArgs : EventArgs
    {
        public LogoffStatus LogoffStatus { get; }

        public LogOffArgs(LogoffStatus logoffStatus)
        {
            LogoffStatus = logoffStatus;
        }
    }

    public class UploadRecorderArgs : EventArgs
    {
        public string UploadId { get; }

        public string VId { get; }

        public string Url { get; }

        public string Title { get; }

        public string FilePath { get; }

        public string FileName { get; }

        public string TmpFile { get; }

        public int Process { get; }

        public string CreatorId { get; set; }

        public UploadRecorderArgs(string uploadId, string vid, string url, string title, string filePath, int process = 0, string creatorId = "")
        {
            UploadId = uploadId;
            VId = vid;
            Url = url;
            Title = title;
            FilePath = filePath;
            FileName = Path.GetFileName(FilePath);
            // Needs the login manager registered in AppManager, since GetManager throws rather
            // than returning null. The null-conditionals only cover a missing last-login profile,
            // which yields the "UnKnow" folder.
            var accountName = AppManager.Instance.GetManager<ILoginManager>()?.ProfileOfLastLogin?.AccountName ?? "UnKnow";
            // The temp name depends only on the account and the MD5 of the full file path. The
            // same path for the same account therefore maps to the same .tmp file, while another
            // account gets its own folder.
            TmpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tmp", accountName, EncryptHelper.ToMD5(filePath) + ".tmp");
            Process = process;
            CreatorId = creatorId;
        }
    }

    internal class LoginManager : ILoginManager
    {
        public bool Logined { get; private set; }

        public AccountProfileConfig AccountProfileConfig { get; }

        public AccountProfileConfig.AccountProfile ProfileOfLastLogin => AccountProfileConfig?.AccountProfileItem?.ProfileOfLastLogin;

        public event EventHandler<LoginArgs> Login;

        public event EventHandler<LogOffArgs> Logoff;

        private string _accountProfilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LoginProfile.prof");

        public LoginManager()
        {
            // Loaded once. A missing file gives an empty config, and how unreadable JSON is
            // handled is left to JsonHelper.
            AccountProfileConfig = LoadConfig();
        }

        private AccountProfileConfig LoadConfig()
        {
            if (File.Exists(_accountProfilePath))
            {
                return JsonHelper.DeserializerJsonResult<AccountProfileConfig>(File.ReadAllText(_accountProfilePath));
            }
            else
            {
                return new AccountProfileConfig();
            }
        }

        public async Task LoginAsync(int processId, string accountName, string password, LoginSource loginSource,
            bool rememberPassword = true, bool autoLogin = true, bool isOffine = false)
        {
            // AccountLogin runs on a thread-pool thread, so the Login event is raised there, not
            // on the UI dispatcher.
            await Task.Run(() => { AccountLogin(processId, accountName, password, loginSource, rememberPassword, autoLogin, isOffine); });
        }

        private void AccountLogin(int processId, string accountName, string password, LoginSource loginSource,
            bool rememberPassword = true, bool autoLogin = true, bool isOffine = false)
        {
            // Stays -1 if the client Login call throws, and listeners then receive that raw value.
            var loginStatus = (LoginStatus)(-1);
            var miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();

            // Reuses the stored client id when a profile item exists, so the same id is passed on
            // every login. Otherwise a fresh id is generated each time until one has been saved.
            var clientId = AccountProfileConfig.AccountProfileItem?.ClientId ?? IdHelper.Generate<string>();

            try
            {
                loginStatus = miviVelClientManager.Login(accountName, password, loginSource, clientId, isOffine);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Login exception:{ex}");
            }

            // Offline logins enter this branch whatever status came back. Without features, the
            // status is replaced by AccountHasNoFeatures and Logined keeps its value. Profiles are
            // saved in every other case except an offline login that reported
            // OffLineProfilesIsNull, which is still marked as logged in.
            if (isOffine || loginStatus == LoginStatus.Success)
            {
                if (miviVelClientManager.HasFeature())
                {
                    if (!isOffine || loginStatus != LoginStatus.OffLineProfilesIsNull)
                    {
                        // Offline there is no id from the client manager, so the last stored
                        // account id is reused.
                        var accountId = isOffine ? AccountProfileConfig.LastLoginAccountId : miviVelClientManager.AccountId;
                        AccountProfileConfig.AddOrUpate(processId, accountId, accountName, password, rememberPassword,
                            autoLogin, clientId);

                        StoreAccount();
                    }
                    Logined = true;
                }
                else
                {
                    loginStatus = LoginStatus.AccountHasNoFeatures;
                }

            }

            Logger.WriteLineInfo($"LoinInfo - account:{accountName}, isOffine:{isOffine}, status:{loginStatus}");

            OnAccountLogin(new LoginArgs(isOffine, loginStatus));
        }

        public async Task LoginAsync2(int processId, string accountName, string password, LoginSource loginSource,
            bool rememberPassword = true, bool autoLogin = true, bool isOffine = false)
        {
            await Task.Run(() => { AccountLogin(processId, accountName, password, loginSource, rememberPassword, autoLogin, isOffine); });
        }

        /// <summary>
        /// The finally block always clears Logined and raises Logoff, even when LogoutAsync throws;
        /// the returned status is then Unknown. The profile is removed only after a logout call
        /// that did not throw.
        /// </summary>
        public async Task<LogoffStatus> LogOffAsync(bool removeProfile = false, bool needKeepConnection = false)
        {
            var logoffStatus = LogoffStatus.Unknown;
            var miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            try
            {
                logoffStatus = await miviVelClientManager.LogoutAsync(needKeepConnection); ;
                if (removeProfile)
                {
                    RemoveAccountProfile(AccountProfileConfig.LastLoginAccountId);
                }
                
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Logoff exception:{ex}");
            }
            finally
            {
                Logined = false;
                OnAccountLogoff(new LogOffArgs(logoffStatus));
                Logger.WriteLineInfo($"LogOffAsync miviVelClientManager.IsConnected:{miviVelClientManager.IsConnected}");
            }

            return logoffStatus;
        }

        public void RemoveAccountProfile(string accountId)
        {
            if (AccountProfileConfig != null)
            {
                AccountProfileConfig.Remove(accountId);

                StoreAccount();
            }
        }

        /// <summary>
        /// Rewrites the last-login profile with the new password, rememberPassword on and autoLogin
        /// off, keeping its process id, account and client id. Nothing happens when there is no
        /// last-login profile.
        /// </summary>
        public void ChangePassword(string acccountId, string password)
        {
            var profileOfLastLogin = ProfileOfLastLogin;
            if (profileOfLastLogin != null)
            {
                AccountProfileConfig.AddOrUpate(profileOfLastLogin.ProcessId, profileOfLastLogin.AccountId, profileOfLastLogin.AccountName,
                    password, true, false, AccountProfileConfig.AccountProfileItem.ClientId);
                StoreAccount();
            }
        }

        protected virtual void OnAccountLogin(LoginArgs loginArgs)
        {
            Login?.Invoke(this, loginArgs);
        }

        private void OnAccountLogoff(LogOffArgs logOffArgs)
        {
            Logoff?.Invoke(this, logOffArgs);
        }

        /// <summary>
        /// FileMode.Create overwrites or truncates the old file, so after a write it holds only the
        /// current config. An empty serialization returns early and leaves the previous file
        /// untouched.
        /// </summary>
        private void StoreAccount()
        {
            var config = JsonHelper.SerializerToJsonString(AccountProfileConfig, true);

            var encoding = new UTF8Encoding();
            byte[] data = encoding.GetBytes(config);
            if (data == null || data.Length == 0)
            {
                return;
            }
            using (var fs = new FileStream(_accountProfilePath, FileMode.Create, FileAccess.Write))
            {
                fs.Write(data, 0, data.Length);
            }
        }

        public void Dispose()
        {
        }
    }
}
