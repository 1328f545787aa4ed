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
    /// The signed-in account's details.
    /// </summary>
    public interface IAccountManager
    {
        /// <summary>Whether the account may use AI diagnosis.</summary>
        bool HasAIDiagnosis { get; }

        /// <summary>Whether the account may do quality control.</summary>
        bool ifHasQCPermission { get; }

        /// <summary>Whether a visitor is signed in.</summary>
        bool IsVisitor { get; set; }

        /// <summary>The signed-in account's details.</summary>
        AccountDetail CurrentAccountDetail { get; }

        /// <summary>The account's terminals.</summary>
        List<TerminalInfo> Terminals { get; }

        /// <summary>The full-size avatar stored under the token; null when it cannot be had.</summary>
        Task<byte[]> GetAccountAvatarAsync(string avatarImageToken);

        /// <summary>Raised when items of the account's details changed.</summary>
        event EventHandler<AccountDetailUpdatedArgs> AccountDetailUpdated;

        /// <summary>Changes the account's details; whether the server took them.</summary>
        Task<bool> ChangeAccountInfoAsync(string nickName, string region, string hospital, string department);

        /// <summary>Reads the account's terminals again.</summary>
        Task RefreshTerminalsAsync(string keyword);
    }
}
