using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client
{
    /// <summary>
    /// A request sent on behalf of the signed-in account.
    /// </summary>
    public abstract class ClientRequestMessage : Message
    {
        /// <summary>The account the request is sent for.</summary>
        public ClientAccountMessage AccountData { get; set; }
    }
}
