using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Login
{
    /// <summary>
    /// Signs in with account name and password.
    /// </summary>
    public class ClientLoginRequest2 : ClientRequestMessage
    {
        /// <summary>The account name.</summary>
        public string Name { get; set; }

        /// <summary>The password.</summary>
        public string Password { get; set; }

        /// <summary>Where the login comes from.</summary>
        public LoginSource Source { get; set; }

        /// <summary>The id of this installation.</summary>
        public string ClientId { get; set; }

        /// <summary>The program's version.</summary>
        public string ClientVersion { get; set; }

        /// <summary>Take over a session of the same account.</summary>
        public bool Force { get; set; }
    }
}
