using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client
{
    /// <summary>
    /// The signed-in account a request is sent for.
    /// </summary>
    public class ClientAccountMessage : Message
    {
        /// <summary>The account's id.</summary>
        public string AccountId { get; set; }

        /// <summary>The account's name.</summary>
        public string AccountName { get; set; }

        /// <summary>The session the login opened.</summary>
        public string SessionId { get; set; }

        /// <summary>Where the login came from.</summary>
        public LoginSource Source { get; set; }
    }
}
