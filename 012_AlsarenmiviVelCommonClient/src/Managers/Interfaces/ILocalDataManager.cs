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
    /// The client's local files: saved account profiles and other local data.
    /// </summary>
    public interface ILocalDataManager
    {
        /// <summary>The id of the account last signed in on this machine.</summary>
        string AccountId { get; }

        /// <summary>The saved account profiles.</summary>
        AccountProfileConfig AccountProfileConfig { get; }

        /// <summary>The profile last signed in.</summary>
        AccountProfile ProfileOfLastLogin { get; }

        /// <summary>Writes the data to its local file.</summary>
        void Store<T>(T data);

        /// <summary>Reads the data from its local file; a new one when there is none.</summary>
        T Get<T>() where T : class, new();
    }
}
