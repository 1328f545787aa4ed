using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Login
{
    /// <summary>
    /// Signs the account out.
    /// </summary>
    public class ClientLogoffRequest : ClientRequestMessage
    {
        /// <summary>The account name.</summary>
        public string Name { get; set; }

        /// <summary>The password.</summary>
        public string Password { get; set; }

        /// <summary>Where the login came from.</summary>
        public LoginSource Source { get; set; }
    }
}
