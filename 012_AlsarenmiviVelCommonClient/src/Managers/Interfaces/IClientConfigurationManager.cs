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
    /// The client's configuration.
    /// </summary>
    public interface IClientConfigurationManager
    {
        /// <summary>Whether this is the all-in-one (scanner) version.</summary>
        bool IsAllInOneVersion { get; }

        /// <summary>Whether the client runs against the cloud service.</summary>
        bool IsCloudVersion { get; }

        /// <summary>The account name signing in.</summary>
        string AccountName { get; set; }

        /// <summary>The sign-in token given on the command line.</summary>
        string TokenId { get; }

        /// <summary>Whether the account signs in with its first password.</summary>
        bool IsFirstLogin { get; set; }

        /// <summary>Raised with the seconds left when the account got locked.</summary>
        event EventHandler<string> AccountLockChanged;

        /// <summary>Reads the saved account locks.</summary>
        void LoadAccountLockInfo();

        /// <summary>Locks the account (after too many wrong passwords) or tells how long its lock lasts.</summary>
        void InvokeCurrentAccountLock(string accountId, string accountName, bool isLock = false);

        /// <summary>Whether the client runs in single-login (demo) mode.</summary>
        bool IsSingleLogin { get; }

        /// <summary>The single-login mode (a SingleModes value).</summary>
        int SingleMode { get; }
    }
}
