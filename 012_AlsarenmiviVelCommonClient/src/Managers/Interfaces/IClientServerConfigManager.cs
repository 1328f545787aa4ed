using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The servers the client is configured for.
    /// </summary>
    public interface IClientServerConfigManager
    {
        /// <summary>Server config.</summary>
        ClientServerConfig ServerConfig { get; }

        /// <summary>The server the client uses (host:port).</summary>
        string ServerAddress { get; }
    }
}
