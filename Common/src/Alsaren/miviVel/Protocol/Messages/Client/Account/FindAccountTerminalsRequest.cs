using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Account
{
    /// <summary>
    /// Lists the signed-in account's terminals.
    /// </summary>
    public class FindAccountTerminalsRequest : ClientRequestMessage
    {
        /// <summary>Words in the terminal's name, description or model; empty for all.</summary>
        public string Keyword { get; set; }
    }
}
