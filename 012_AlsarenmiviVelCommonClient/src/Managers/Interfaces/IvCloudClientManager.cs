using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.RegisterAccount;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.IUS.Common.Network.Leaf;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The client's connection to the product's server: sign-in, account registration and the services reached over it.
    /// </summary>
    public interface IvCloudClientManager
    {
        /// <summary>Whether the connection to the server is up.</summary>
        bool IsConnected { get; }

        /// <summary>The signed-in account; null before sign-in.</summary>
        AccountInfo Account { get; }

        /// <summary>The connection's leaf.</summary>
        ClientLeaf Leaf { get; }

        /// <summary>The after-sales service.</summary>
        IAfterSales AfterSales { get; }

        /// <summary>File transfer to the storage server.</summary>
        IMessageCenter MessageCenter { get; }

        /// <summary>Looks for new client versions.</summary>
        IUpgrader Upgrader { get; }

        /// <summary>The Lorvizo (AI workstation) service.</summary>
        ILorvizoClient Lorvizo { get; }

        /// <summary>Raised when a QR-scan sign-in completes (true) or fails.</summary>
        event EventHandler<bool> ScanLoginState;

        /// <summary>Raised when the account has to sign in again (the connection came back).</summary>
        event EventHandler AccountRelogin;

        /// <summary>Raised when the connection's leaf was replaced.</summary>
        event Action LeafChanged;

        /// <summary>How the account signs in.</summary>
        LoginAuthInfo GetUserLoginAuthType(string accountName);

        /// <summary>Asks for a sign-in verification code to be sent to the account's phone.</summary>
        bool GetTowFactorVerifyCode(string accountName);

        /// <summary>Signs in with account and password.</summary>
        LoginStatus Login(string accountName, string password, LoginSource loginSource, string clientId, bool isOffline = false, string tokenId = "", bool authType = false, string verifyCode = "");

        /// <summary>Signs in as a visitor.</summary>
        LoginStatus VisitorLogin(LoginSource loginSource, string hospitalName, string departmentName);

        /// <summary>Starts a QR-scan sign-in; ScanLoginState tells the outcome.</summary>
        bool ScanLogin(string uniqueCode, LoginSource loginSource, string additionalInformation);

        /// <summary>Signs the account off.</summary>
        Task<LogoffStatus> LogoutAsync(bool keepConnection);

        /// <summary>Signs the visitor off.</summary>
        Task<LogoffStatus> VisitorLogoutAsync(bool keepConnection);

        /// <summary>Asks the server to send a registration verification code.</summary>
        RegistAccountStatus SendVerifyCode(string registInfo, CurrentRegistCategory category, string language);

        /// <summary>Registers an account with its verification code.</summary>
        RegistAccountStatus RegistAccount(string registInfo, string verifyCode, string userName, string password, CurrentRegistCategory category);

        /// <summary>Asks the server to send a password recovery code.</summary>
        RecoverPasswordStatus SendRecoverPasswordVerifyCode(string registInfo, CurrentRegistCategory category, string language);

        /// <summary>Sets a new password with a recovery code.</summary>
        RecoverPasswordStatus RecoverPassword(string registInfo, string verifyCode, string password, CurrentRegistCategory category);

        /// <summary>Sets a new password for an account whose password expired.</summary>
        RecoverPasswordStatus RecoverPassword(string registInfo, string password);

        /// <summary>Raised when the server replaced this connection (the account signed in elsewhere).</summary>
        event EventHandler ConnectionReplacing;
    }
}
