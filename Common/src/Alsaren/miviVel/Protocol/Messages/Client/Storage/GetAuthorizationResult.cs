using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// An authorization to upload one file.
    /// </summary>
    public class GetAuthorizationResult : Message
    {
        /// <summary>The authorization header value.</summary>
        public string Authorization { get; set; }

        /// <summary>
        /// The message as a GetAuthorizationResult, or null when it is another message.
        /// </summary>
        public static GetAuthorizationResult Convert(Message message)
        {
            return message as GetAuthorizationResult;
        }
    }
}
