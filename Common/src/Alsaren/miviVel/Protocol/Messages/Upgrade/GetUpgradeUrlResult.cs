using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Upgrade
{
    /// <summary>
    /// The upgrade service's address (host:port).
    /// </summary>
    public class GetUpgradeUrlResult : Message
    {
        /// <summary>
        /// The upgrade service as host:port.
        /// </summary>
        public string UpgradeUrl { get; set; }

        /// <summary>
        /// The message as a <see cref="GetUpgradeUrlResult"/>, or null when it is another kind.
        /// </summary>
        public static GetUpgradeUrlResult Convert(Message message)
        {
            return message as GetUpgradeUrlResult;
        }
    }
}
