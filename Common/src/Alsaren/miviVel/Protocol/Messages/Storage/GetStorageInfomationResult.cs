using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Storage
{
    /// <summary>
    /// Where uploaded files are stored.
    /// </summary>
    public class GetStorageInfomationResult : Message
    {
        /// <summary>The kind of storage.</summary>
        public string StorageType { get; set; }

        /// <summary>The storage's address.</summary>
        public string StorageUrl { get; set; }

        /// <summary>The storage's settings.</summary>
        public string StorageConfig { get; set; }

        /// <summary>
        /// The message as a GetStorageInfomationResult, or null when it is another message.
        /// </summary>
        public static GetStorageInfomationResult Convert(Message message)
        {
            return message as GetStorageInfomationResult;
        }
    }
}
