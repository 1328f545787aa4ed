/*
 * Drives account, visitor and scan logins and logoff against the client manager, saves account
 * profiles locally and reports each outcome through the Login and Logoff events. AccountLogin
 * repeats DoAccountLogin on a background task about once a second until it gets a final status or
 * makes an offline attempt, while the caller waits up to 10 or 30 seconds. DoAccountLogin derives
 * the client id, calls the server, then saves or marks the profile depending on the status.
 * OnAccountLogin records the latest LoginArgs before raising Login, and LogOffAsync clears it. The
 * scan-login subscription made in the constructor is removed on dispose.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Local;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Common.Client.Managers.Account
{
    internal class LoginManager : ClientManager, ILoginManager
    {
        private IvCloudClientManager _miviVelClientManager;
        private IClientConfigurationManager _clientConfigurationManager;
        /// <summary>
        /// Generated on the first login and reused by later attempts of this instance whenever no
        /// stored profile supplies a client id.
        /// </summary>
        private string _userSessionIdentifier;

        /// <summary>
        /// Occurs when [login].
        /// </summary>
        public event EventHandler<LoginArgs> Login;

        /// <summary>
        /// Occurs when [logoff].
        /// </summary>
        public event EventHandler<LogOffArgs> Logoff;

        /// <summary>
        /// Occurs when a scan login state is received.
        /// </summary>
        public event EventHandler ScanLoginSuccess;

        /// <summary>
        /// The last login result. It is set before Login is raised and reset to null on logoff.
        /// </summary>
        public LoginArgs LoginArgs { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginManager"/> class.
        /// </summary>
        public LoginManager()
        {
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
            // Removed again in OnDisposeManagedResource, so the client manager stops calling this
            // instance once it is disposed.
            _miviVelClientManager.ScanLoginState += OnGetScanLoginState;
        }

        /// <summary>
        /// Called when [get scan login state].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="success">if set to <c>true</c> [success].</param>
        private void OnGetScanLoginState(object sender, bool success)
        {
            // A failed scan is reported as Unknown and a successful one as Success, never as
            // offline. ScanLoginSuccess fires afterwards in both cases.
            OnAccountLogin(new LoginArgs(false, success == false ? LoginStatus.Unknown : LoginStatus.Success));
            ScanLoginSuccess?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Accounts the login.
        /// </summary>
        /// <param name="accountName">Name of the account.</param>
        /// <param name="password">The password.</param>
        /// <param name="rememberPassword">if set to <c>true</c> [remember password].</param>
        /// <param name="autoLogin">if set to <c>true</c> [automatic login].</param>
        /// <param name="isOffine">if set to <c>true</c> [is offine].</param>
        /// <param name="tokenId"> token id sso </param>
        public void AccountLogin(int processId, string accountName, string password, LoginSource loginSource, bool rememberPassword = true, bool autoLogin = true, bool isOffine = false, string tokenId = "", bool authType = false, string verifyCode = "")
        {
            // Signalled by the background task only when an attempt reaches a final status; the
            // caller blocks on it below.
            var loginDone = new ManualResetEvent(false);
            var loginStatus = LoginStatus.Unknown;

            // Shared with the task. It is cleared on a final status or on timeout, and the loop
            // stops after its current attempt.
            var running = true;
            Task.Run(() =>
            {
                var tryLoginDone = new AutoResetEvent(false);

                while (running)
                {
                    try
                    {
                        Logger.WriteLineInfo(string.Format("Login - try begin to login with account:{0}, isOffine:{1},processId:{2}",
                            accountName, isOffine, processId));

                        loginStatus = DoAccountLogin(processId, accountName, password, loginSource, rememberPassword, autoLogin, isOffine, tokenId, authType, verifyCode);

                        Logger.WriteLineInfo(string.Format("Login - login done with account:{0}, isOffine:{1}, status:{2}",
                            accountName, isOffine, loginStatus));

                        // These statuses won't change on retry, and an offline attempt is never
                        // repeated. Any other status, or an exception, leads to another attempt.
                        if (loginStatus == LoginStatus.Success || loginStatus == LoginStatus.AccountNameNotExist ||
                            loginStatus == LoginStatus.AccountNamePasswordNotCorrect || loginStatus == LoginStatus.PasswordExpirated ||
                            loginStatus == LoginStatus.AccountSuspended || isOffine)
                        {
                            loginDone.Set();
                            // Setting this lets the wait at the bottom of the loop return at once
                            // instead of pausing a second.
                            tryLoginDone.Set();
                            running = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineInfo(string.Format("Login exception :{0}", ex));
                    }

                    // Paces retries to about one per second.
                    tryLoginDone.WaitOne((int)(TimeSpan.FromSeconds(1).TotalMilliseconds));
                }
            });

            // The all-in-one build allows 30 seconds; others allow 10.
            var loginTimeout = _clientConfigurationManager.IsAllInOneVersion ? 30000 : 10000;
            if (!loginDone.WaitOne(loginTimeout))
            {
                Logger.WriteLineInfo("Login status - LoginTimeout");
                // This stops further retries, but an attempt already running may still finish and
                // save its profile after LoginTimeout has been reported.
                running = false;
                OnAccountLogin(new LoginArgs(isOffine, LoginStatus.LoginTimeout));
                return;
            }
            // loginStatus is the final status the task wrote before it set loginDone.
            OnAccountLogin(new LoginArgs(isOffine, loginStatus));
        }

        /// <summary>
        /// Logins the specified account name.
        /// </summary>
        /// <param name="processId">login processs Id</param>
        /// <param name="accountName">Name of the account.</param>
        /// <param name="password">The password.</param>
        /// <param name="authType">若为 true, 则 accountName 为 "域名\用户名" 格式</param>
        private LoginStatus DoAccountLogin(int processId, string accountName, string password, LoginSource loginSource, bool rememberPassword = true, bool autoLogin = true, bool isOffine = false, string tokenId = "", bool authType = false, string verifyCode = "")
        {
            LoginStatus status = LoginStatus.Unknown;

            var dataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            var accountProfileConfig = dataManager.AccountProfileConfig;
            var miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();

            // Created lazily and then kept, so the session part stays the same across retries and
            // later logins of this instance.
            if (string.IsNullOrEmpty(_userSessionIdentifier))
            {
                _userSessionIdentifier = IdHelper.Generate<string>();
            }
            var clientId = accountProfileConfig.AccountProfileItem?.ClientId ?? _userSessionIdentifier;

            if (string.IsNullOrWhiteSpace(clientId) == false)
            {
                // Stored client ids have the form "{clientId}_{processId}", so only the part
                // before the first underscore is kept: "abc_1234" becomes "abc". Empty pieces are
                // dropped, so "_abc" also gives "abc".
                var sessionValue = clientId.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                if (sessionValue.Any())
                {
                    clientId = sessionValue[0];
                }
            }

            // Set before the server call, so the name is held even if the login fails.
            _clientConfigurationManager.AccountName = accountName;

            try
            {
                // The session string joins client id, process id and account name, e.g.
                // "abc_1234_user". An exception leaves status at Unknown, which the caller
                // retries.
                status = miviVelClientManager.Login(accountName, password, loginSource, string.Format("{0}_{1}_{2}", clientId, processId, accountName), isOffine, tokenId, authType, verifyCode);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Login exception:{0}", ex));
            }

            string accountId = string.Empty;
            // An online success or any offline attempt saves the profile with its process id, the
            // credentials and the client id re-joined with the process id, then turns visitor mode
            // off.
            if (isOffine || status == LoginStatus.Success)
            {
                // Only an offline attempt with PasswordExpirated skips this save; the block below
                // handles it instead.
                if (!isOffine || status != LoginStatus.PasswordExpirated)
                {
                accountId = isOffine ? dataManager.AccountId : miviVelClientManager.Account.AccountId;
                accountProfileConfig.AddOrUpate(processId, accountId, accountName, password,
                    rememberPassword, autoLogin, string.Format("{0}_{1}", clientId, processId), false);
                dataManager.Store(accountProfileConfig);
                }
                AppManager.Instance.GetManager<IAccountManager>().IsVisitor = false;
            }
            // An expired password, online or offline, saves the profile with process id 0, an
            // empty password and the last flag set to true.
            if (status == LoginStatus.PasswordExpirated)
            {
                accountId = isOffine ? dataManager.AccountId : miviVelClientManager.Account.AccountId;
                accountProfileConfig.AddOrUpate(0, accountId, accountName, string.Empty,
                    rememberPassword, autoLogin, string.Format("{0}_{1}", clientId, processId), true);
                dataManager.Store(accountProfileConfig);
            }
            Logger.WriteLineInfo(string.Format("LoginInfo - account:{0},accountId:{1}, isOffine:{2}, status:{3}",
                accountName, accountId, isOffine, status));

            // A token-based login that gets any status other than Success ends the whole process
            // with exit code 0. This happens even for a status the retry loop would otherwise
            // repeat.
            if (!string.IsNullOrEmpty(tokenId) && status != LoginStatus.Success)
            {
                Environment.Exit(0);
            }
            return status;
        }

        public async Task<LogoffStatus> LogOffAsync(bool removeProfile = false, bool needKeepConnection = false, bool needChangeServer = false)
        {
            var logoffStatus = LogoffStatus.Unknown;
            var miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            var accountManager = AppManager.Instance.GetManager<IAccountManager>();

            try
            {
                // Visitors and accounts use different logout calls.
                if (accountManager.IsVisitor)
                {
                    logoffStatus = await miviVelClientManager.VisitorLogoutAsync(true);
                }
                else
                {
                    logoffStatus = await miviVelClientManager.LogoutAsync(true);
                }

                // A visitor's profile is always removed; an account's only when removeProfile is
                // true.
                if (removeProfile || accountManager.IsVisitor)
                {
                    var dataManager = AppManager.Instance.GetManager<ILocalDataManager>();
                    RemoveAccountProfile(dataManager.AccountId);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Logoff exception:{0}", ex));
            }
            finally
            {
                // Runs even if logout throws, so Logoff is always raised. The status is then
                // Unknown unless the logout call had already returned.
                LoginArgs = null;
                OnAccountLogoff(new LogOffArgs(logoffStatus, needChangeServer));
                Logger.WriteLineInfo($"LogOffAsync miviVelClientManager.IsConnected:{miviVelClientManager.IsConnected}");
            }

            return logoffStatus;
        }

        public void RemoveAccountProfile(string accountId)
        {
            var dataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            var accountProfileConfig = dataManager.AccountProfileConfig;

            // A null config makes this do nothing.
            if (accountProfileConfig != null)
            {
                accountProfileConfig.Remove(accountId);
                dataManager.Store(accountProfileConfig);
            }
        }

        public async Task VisitorLoginAsync(LoginSource loginSource)
        {
            await Task.Run(() =>
            {
                var status = LoginStatus.Unknown;

                var dataManager = AppManager.Instance.GetManager<ILocalDataManager>();
                var accountProfileConfig = dataManager.AccountProfileConfig;
                var miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();

                // Unlike DoAccountLogin, this generates a fresh id on every visitor login that has
                // no profile, and uses a stored id without stripping its suffix.
                var clientId = accountProfileConfig.AccountProfileItem?.ClientId ?? IdHelper.Generate<string>();

                try
                {
                    status = miviVelClientManager.VisitorLogin(loginSource, string.Empty, string.Empty);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError(string.Format("Visitor Login exception:{0}", ex));
                }

                // Only a success saves a profile, with process id 0, no name or password and both
                // flags off, and then turns on visitor mode.
                if (status == LoginStatus.Success)
                {
                    var accountId = miviVelClientManager.Account.AccountId;
                    accountProfileConfig.AddOrUpate(0, accountId, string.Empty, string.Empty, false, false, clientId, false);
                    dataManager.Store(accountProfileConfig);
                    AppManager.Instance.GetManager<IAccountManager>().IsVisitor = true;
                }
                // Login is raised for every outcome; an exception leaves the status at Unknown.
                OnAccountLogin(new LoginArgs(false, status));
            });
        }


        /// <summary>
        /// Called when [automatic login].
        /// </summary>
        /// <param name="loginArgs">The <see cref="LoginArgs"/> instance containing the event data.</param>
        protected virtual void OnAccountLogin(LoginArgs loginArgs)
        {
            // Set first so handlers of Login can read LoginArgs.
            LoginArgs = loginArgs;
            Login?.Invoke(this, loginArgs);
        }

        /// <summary>
        /// Called when [account logoff].
        /// </summary>
        /// <param name="logOffArgs">The <see cref="LogOffArgs"/> instance containing the event data.</param>
        private void OnAccountLogoff(LogOffArgs logOffArgs)
        {
            Logoff?.Invoke(this, logOffArgs);
        }

        /// <summary>
        /// Scans the login.
        /// </summary>
        /// <param name="uniqueCode">The unique code.</param>
        public bool ScanLogin(string uniqueCode, LoginSource loginSource, string additionalInformation)
        {
            // This only forwards the request; this class raises Login for scans from
            // OnGetScanLoginState.
            return AppManager.Instance.GetManager<IvCloudClientManager>().ScanLogin(uniqueCode, loginSource, additionalInformation);
        }

        protected override void OnDisposeManagedResource()
        {
            base.OnDisposeManagedResource();

            // Undoes the subscription made in the constructor.
            _miviVelClientManager.ScanLoginState -= this.OnGetScanLoginState;
        }
    }
}
