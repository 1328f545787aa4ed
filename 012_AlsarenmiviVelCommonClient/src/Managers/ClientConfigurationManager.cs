using Alsaren.miviVel.Common.Client.Managers.Interfaces;

namespace Alsaren.miviVel.Common.Client.Managers
{
    /// <summary>
    /// The client's configuration as the shell sets it at start.
    /// </summary>
    public class ClientConfigurationManager : IClientConfigurationManager
    {
        /// <inheritdoc />
        public bool IsAllInOneVersion { get; set; }

        /// <inheritdoc />
        public bool IsCloudVersion { get; set; } = true;

        /// <inheritdoc />
        public string AccountName { get; set; }

        /// <inheritdoc />
        public string TokenId { get; set; } = string.Empty;

        /// <inheritdoc />
        public bool IsFirstLogin { get; set; }
    }
}
