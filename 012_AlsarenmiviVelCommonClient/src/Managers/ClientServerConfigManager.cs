using System;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers
{
    /// <summary>
    /// The client's server setting: the address (host:port) the shell connects to, which is also
    /// the default server of the configuration.
    /// </summary>
    public class ClientServerConfigManager : IClientServerConfigManager
    {
        /// <summary>
        /// Creates the setting for the server at <paramref name="serverAddress"/> (host:port).
        /// </summary>
        public ClientServerConfigManager(string serverAddress)
        {
            ServerConfig = new ClientServerConfig { DedaultServerUrl = new ServerUrlInfo { ServerAddress = serverAddress } };
        }

        /// <inheritdoc />
        public ClientServerConfig ServerConfig { get; }

        /// <inheritdoc />
        public string ServerAddress => ServerConfig.DedaultServerUrl.ServerAddress;
    }
}
