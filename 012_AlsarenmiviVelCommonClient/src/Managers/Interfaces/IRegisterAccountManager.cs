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
    /// Registers accounts and recovers passwords.
    /// </summary>
    public interface IRegisterAccountManager
    {
        /// <summary>Raised when an account was registered.</summary>
        event EventHandler<CurrentRegisterAccount> RegisterSuccessful;

        /// <summary>Raised when a password was recovered.</summary>
        event EventHandler RecoverPasswordSuccessful;

        /// <summary>Whether registration uses the China or the international service.</summary>
        CurrentRegistCategory CurrentRegistCategory { get; set; }

        /// <summary>Sends a registration verification code.</summary>
        Task<RegistAccountStatus> SendVerifyCodeAsync(string registInfo);

        /// <summary>Registers an account.</summary>
        Task<RegistAccountStatus> RegistAccountAsync(string registInfo, string verifyCode, string userName, string password);

        /// <summary>Registers an account and waits.</summary>
        RegistAccountStatus RegistAccount(string registInfo, string verifyCode, string userName, string password);

        /// <summary>Sends a password recovery code.</summary>
        Task<RecoverPasswordStatus> SendRecoverPasswordVerifyCode(string registInfo);

        /// <summary>Sets a new password with a recovery code.</summary>
        Task<RecoverPasswordStatus> RecoverPassword(string registInfo, string verifyCode, string password);

        /// <summary>Sets a new password for an expired one.</summary>
        Task<RecoverPasswordStatus> RecoverPassword(string registInfo, string password);

        /// <summary>Raises RecoverPasswordSuccessful.</summary>
        void OnRecoverPasswordSuccessful();

        /// <summary>Raises RegisterSuccessful.</summary>
        void OnRegisterSuccessful(CurrentRegisterAccount account);
    }
}
