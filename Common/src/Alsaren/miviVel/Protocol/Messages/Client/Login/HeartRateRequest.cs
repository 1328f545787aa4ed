using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Login
{
    /// <summary>
    /// Keeps a session alive.
    /// </summary>
    public class HeartRateRequest : ClientRequestMessage
    {
        /// <summary>The session.</summary>
        public string AccountSessionId { get; set; }
    }
}
