/*
 * Talks to the server through one ClientLeaf at a time. Connect rebuilds it whenever it is missing
 * or offline, and asks for a re-login when a signed-in connection had dropped. Each sign-in,
 * registration and recovery call first ensures a connection, sends one request with the shared
 * timeout and maps a missing or unconvertible reply to an Unknown or error status. A successful
 * sign-in stores Account and initializes the after-sales part with the current leaf. Logoff clears
 * both. Calls that need the account (storage authorization, logoff) check IsConnected and Account
 * without reconnecting.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Initializers;
using Alsaren.miviVel.Protocol.Messages.Client;
using Alsaren.miviVel.Protocol.Messages.Client.Login;
using Alsaren.miviVel.Protocol.Messages.Client.Storage;
using Alsaren.miviVel.Protocol.Messages.Login;
using Alsaren.miviVel.Protocol.Messages.RegisterAccount;

namespace Alsaren.miviVel.Common.Client.Managers.miviVelClient
{
    /// <summary>
    /// The client's connection to the product's server over a Leaf: each call is a request and
    /// its result, mapped to the statuses the view models read.
    /// </summary>
    public class CloudClientManager : IvCloudClientManager, IDisposable
    {
        /// <summary>
        /// Passed with every request sent on the leaf.
        /// </summary>
        private const int Timeout = 10000;
        private readonly string _serverAddress;
        /// <summary>
        /// Lives as long as the manager. It is initialized on each successful sign-in and disposed
        /// on logoff and on Dispose.
        /// </summary>
        private readonly AfterSales _afterSales = new AfterSales();
        /// <summary>
        /// Null until the first Connect, and replaced each time Connect finds it offline.
        /// </summary>
        private ClientLeaf _leaf;

        /// <summary>
        /// Creates the manager for the server at host:port; <see cref="Connect"/> opens the connection.
        /// </summary>
        public CloudClientManager(string serverAddress)
        {
            _serverAddress = serverAddress;
            // Runs in the constructor, so it has happened before any leaf is created or any
            // message is sent.
            ClientTagsInitializer.Initialize();
        }

        /// <inheritdoc />
        public event EventHandler<bool> ScanLoginState;

        /// <inheritdoc />
        public event EventHandler AccountRelogin;

        /// <inheritdoc />
        public event Action LeafChanged;

        /// <inheritdoc />
        public event EventHandler ConnectionReplacing;

        /// <inheritdoc />
        public bool IsConnected => _leaf != null && _leaf.Online;

        /// <inheritdoc />
        public AccountInfo Account { get; private set; }

        /// <inheritdoc />
        public ClientLeaf Leaf => _leaf;

        /// <inheritdoc />
        public IAfterSales AfterSales => _afterSales;

        /// <inheritdoc />
        public IMessageCenter MessageCenter { get; set; }

        /// <inheritdoc />
        public IUpgrader Upgrader { get; set; }

        /// <inheritdoc />
        public ILorvizoClient Lorvizo { get; set; }

        /// <summary>
        /// Connects to the server (again, when the last connection dropped); whether it is up.
        /// </summary>
        public bool Connect()
        {
            // An online leaf is reused, so callers can invoke Connect before every request at
            // little cost.
            if (!IsConnected)
            {
                // Captured before the leaf is replaced. It is true only when a previous leaf
                // existed, so the very first connection never raises AccountRelogin.
                var dropped = _leaf != null;
                _leaf?.Close();
                // Server-pushed messages on this leaf arrive at OnMessageArrived.
                _leaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, new TcpCreator(_serverAddress), OnMessageArrived);
                // Raised on every rebuild, even when the new leaf turns out not to be online.
                LeafChanged?.Invoke();
                // Re-login is requested only when all three hold: an earlier connection dropped,
                // someone was signed in, and the new leaf is online.
                if (dropped && Account != null && IsConnected)
                {
                    AccountRelogin?.Invoke(this, EventArgs.Empty);
                }
            }
            return IsConnected;
        }

        /// <inheritdoc />
        public LoginStatus Login(string accountName, string password, LoginSource loginSource, string clientId, bool isOffline = false, string tokenId = "", bool authType = false, string verifyCode = "")
        {
            if (isOffline)
            {
                // The null-conditional stops the whole chain when no local data manager is
                // registered, so profile is null and the result is OffLineProfilesIsNull. No
                // server contact happens offline.
                var profile = AppManager.Instance.GetManager<ILocalDataManager>()?.AccountProfileConfig.AccountProfileItem.Profiles
                    .FirstOrDefault(p => p.AccountName == accountName);
                if (profile == null)
                {
                    return LoginStatus.OffLineProfilesIsNull;
                }
                return profile.AccountPassord == password ? LoginStatus.OffLineSuccessful : LoginStatus.PasswordIsIncorrect;
            }
            if (!Connect())
            {
                return LoginStatus.Unknown;
            }
            // A non-empty token selects the token login request; otherwise the plain one is used.
            // Both then get the same name, password, source and client id.
            var request = string.IsNullOrEmpty(tokenId)
                ? new ClientLoginRequest2()
                : new ClientLoginRequest3 { FreeLoginToken = tokenId };
            request.Name = accountName;
            request.Password = password;
            request.Source = loginSource;
            request.ClientId = clientId;
            return SignedIn(LoginResult2.Convert(_leaf.Send(request, Timeout)), accountName);
        }

        /// <inheritdoc />
        public LoginAuthInfo GetUserLoginAuthType(string accountName)
        {
            // These defaults are returned unchanged when there is no connection or no usable
            // reply.
            var info = new LoginAuthInfo { AuthType = LoginAuthType.Password, Phone = string.Empty };
            if (Connect())
            {
                var result = GetUserLoginAuthTypeResult.Convert(_leaf.Send(new GetUserLoginAuthTypeRequest { AccountName = accountName }, Timeout));
                if (result != null)
                {
                    info.AuthType = result.NeedVerifyCode ? LoginAuthType.VerifyCode : LoginAuthType.Password;
                    info.Phone = result.Phone;
                }
            }
            return info;
        }

        /// <summary>
        /// The authorization the server gives for storing a file; empty when it gives none.
        /// </summary>
        public string GetStorageAuthorization(string fileName)
        {
            // Does not reconnect: a dropped connection or no signed-in account gives an empty
            // string straight away.
            if (!IsConnected || Account == null)
            {
                return string.Empty;
            }
            var request = new GetAuthorizationRequest
            {
                FileName = fileName,
                AccountData = this.AccountMessage(),
            };
            return GetAuthorizationResult.Convert(_leaf.Send(request, Timeout))?.Authorization ?? string.Empty;
        }

        /// <inheritdoc />
        public bool GetTowFactorVerifyCode(string accountName)
        {
            // Short-circuits, so nothing is sent when Connect fails. Only a CCR.OK reply counts as
            // success.
            return Connect() && ResultMessage.Convert(_leaf.Send(new GetTowFactorVerifyCodeRequest { AccountName = accountName }, Timeout)) == CCR.OK;
        }

        /// <inheritdoc />
        public LoginStatus VisitorLogin(LoginSource loginSource, string hospitalName, string departmentName)
        {
            if (!Connect())
            {
                return LoginStatus.Unknown;
            }
            var request = new VisitorLoginRequest { Source = loginSource, HospitalName = hospitalName, DepartmentName = departmentName };
            // A visitor signs in with an empty account name.
            return SignedIn(LoginResult2.Convert(_leaf.Send(request, Timeout)), string.Empty);
        }

        /// <inheritdoc />
        public bool ScanLogin(string uniqueCode, LoginSource loginSource, string additionalInformation)
        {
            if (!Connect())
            {
                return false;
            }
            var request = new ScanLoginRequest { UniqueCode = uniqueCode, Source = loginSource, AdditionalInformation = additionalInformation };
            // ScanLoginState reports success on every attempt that got this far. The return value
            // only says whether the server answered at all. For example, a reply with Success
            // false raises the event with false but returns true.
            var result = ScanLoginResult.Convert(_leaf.Send(request, Timeout));
            if (result != null && result.Success)
            {
                SetAccount(result.AccountId, result.AccountName, string.Empty);
            }
            ScanLoginState?.Invoke(this, result != null && result.Success);
            return result != null;
        }

        /// <inheritdoc />
        public Task<LogoffStatus> LogoutAsync(bool keepConnection)
        {
            return Task.Run(() => Logoff(keepConnection));
        }

        /// <inheritdoc />
        public Task<LogoffStatus> VisitorLogoutAsync(bool keepConnection)
        {
            return Task.Run(() => Logoff(keepConnection));
        }

        /// <inheritdoc />
        public RegistAccountStatus SendVerifyCode(string registInfo, CurrentRegistCategory category, string language)
        {
            // Casting between the two category enums maps by underlying numeric value, not by
            // name.
            return Regist(new SendVerifyCodeRequest { RegistInfo = registInfo, Category = (RegistCategory)category, Language = language });
        }

        /// <inheritdoc />
        public RegistAccountStatus RegistAccount(string registInfo, string verifyCode, string userName, string password, CurrentRegistCategory category)
        {
            return Regist(new RegistAccountRequest { RegistInfo = registInfo, VerifyCode = verifyCode, UserName = userName, Password = password, Category = (RegistCategory)category });
        }

        /// <inheritdoc />
        public RecoverPasswordStatus SendRecoverPasswordVerifyCode(string registInfo, CurrentRegistCategory category, string language)
        {
            return Recover(new SendRecoverPasswordVerifyCodeRequest { RegistInfo = registInfo, Category = (RegistCategory)category, Language = language });
        }

        /// <inheritdoc />
        public RecoverPasswordStatus RecoverPassword(string registInfo, string verifyCode, string password, CurrentRegistCategory category)
        {
            return Recover(new RecoverPasswordRequest { RegistInfo = registInfo, VerifyCode = verifyCode, Password = password, Category = (RegistCategory)category });
        }

        /// <inheritdoc />
        public RecoverPasswordStatus RecoverPassword(string registInfo, string password)
        {
            // Sends an empty verify code and leaves Category at its default value.
            return Recover(new RecoverPasswordRequest { RegistInfo = registInfo, VerifyCode = string.Empty, Password = password });
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void Dispose()
        {
            _afterSales.Dispose();
            _leaf?.Close();
        }

        private void OnMessageArrived(object sender, Message message)
        {
            // Only a connection-replaced notice is acted on; every other pushed message is ignored
            // here.
            if (message is ConnectionReplacedNotification)
            {
                ConnectionReplacing?.Invoke(this, EventArgs.Empty);
            }
        }

        private LoginStatus SignedIn(LoginResult2 result, string accountName)
        {
            // No reply or an unconvertible reply counts as Unknown.
            if (result == null)
            {
                return LoginStatus.Unknown;
            }
            if (result.Status == LoginStatus.Success)
            {
                // Only Success stores the account, including the server's session id. Any other
                // status is passed back with Account left as it was.
                SetAccount(result.AccountId, accountName, result.AccountSessionId);
            }
            return result.Status;
        }

        private void SetAccount(string accountId, string accountName, string sessionId)
        {
            Account = new AccountInfo { AccountId = accountId, AccountName = accountName, SessionId = sessionId };
            // After-sales gets the leaf current at sign-in. Connect does not re-initialize it when
            // it replaces the leaf.
            _afterSales.Initialize(accountId, _leaf);
        }

        private LogoffStatus Logoff(bool keepConnection)
        {
            // Stays Unknown when there is no connection or no signed-in account, because then
            // nothing is sent.
            var status = LogoffStatus.Unknown;
            if (IsConnected && Account != null)
            {
                var request = new ClientLogoffRequest
                {
                    Name = Account.AccountName,
                    AccountData = this.AccountMessage(),
                };
                status = LogoffResult.Convert(_leaf.Send(request, Timeout))?.Status ?? LogoffStatus.Unknown;
            }
            // The local account is cleared whatever the server answered, even when no request was
            // sent.
            Account = null;
            _afterSales.Dispose();
            // With keepConnection true the leaf stays open, for example so a new login can follow
            // without reconnecting.
            if (!keepConnection)
            {
                _leaf?.Close();
            }
            return status;
        }

        private RegistAccountStatus Regist(Message request)
        {
            // Each of these two helpers reports a connection failure with its own status enum.
            if (!Connect())
            {
                return RegistAccountStatus.ConnectServerFail;
            }
            return RegistAccountResult.Convert(_leaf.Send(request, Timeout))?.Status ?? RegistAccountStatus.UnknownError;
        }

        private RecoverPasswordStatus Recover(Message request)
        {
            if (!Connect())
            {
                return RecoverPasswordStatus.ConnectServerError;
            }
            return RecoverPasswordResult.Convert(_leaf.Send(request, Timeout))?.Status ?? RecoverPasswordStatus.UnknownError;
        }
    }
}
