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
    /// Signs accounts in and off and keeps their saved profiles.
    /// </summary>
    public interface ILoginManager
    {
        /// <summary>Raised when a sign-in completes.</summary>
        event EventHandler<LoginArgs> Login;

        /// <summary>Raised when a sign-off completes.</summary>
        event EventHandler<LogOffArgs> Logoff;

        /// <summary>Raised when a QR-scan sign-in completes.</summary>
        event EventHandler ScanLoginSuccess;

        /// <summary>The last sign-in's outcome.</summary>
        LoginArgs LoginArgs { get; }

        /// <summary>Signs in with account and password, retrying until a final status or the timeout.</summary>
        void AccountLogin(int processId, string accountName, string password, LoginSource loginSource, bool rememberPassword = true, bool autoLogin = true, bool isOffine = false, string tokenId = "", bool authType = false, string verifyCode = "");

        /// <summary>Signs off.</summary>
        Task<LogoffStatus> LogOffAsync(bool removeProfile = false, bool needKeepConnection = false, bool needChangeServer = false);

        /// <summary>Forgets a saved account.</summary>
        void RemoveAccountProfile(string accountId);

        /// <summary>Signs in as a visitor.</summary>
        Task VisitorLoginAsync(LoginSource loginSource);

        /// <summary>Starts a QR-scan sign-in.</summary>
        bool ScanLogin(string uniqueCode, LoginSource loginSource, string additionalInformation);
    }
}
