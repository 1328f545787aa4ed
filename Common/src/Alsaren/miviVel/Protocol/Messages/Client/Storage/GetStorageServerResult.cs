using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// The address of the storage server for videos.
    /// </summary>
    public class GetStorageServerResult : Message
    {
        /// <summary>The address.</summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// The message as a GetStorageServerResult, or null when it is another message.
        /// </summary>
        public static GetStorageServerResult Convert(Message message)
        {
            return message as GetStorageServerResult;
        }
    }
}
