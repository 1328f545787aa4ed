using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// Asks an authorization to upload one file.
    /// </summary>
    public class GetAuthorizationRequest : ClientRequestMessage
    {
        /// <summary>The file to upload.</summary>
        public string FileName { get; set; }
    }
}
