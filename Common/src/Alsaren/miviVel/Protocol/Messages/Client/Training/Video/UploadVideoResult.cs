using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// The id of the added or updated video.
    /// </summary>
    public class UploadVideoResult : Message
    {
        /// <summary>The video's id.</summary>
        public string Id { get; set; }

        /// <summary>
        /// The message as a UploadVideoResult, or null when it is another message.
        /// </summary>
        public static UploadVideoResult Convert(Message message)
        {
            return message as UploadVideoResult;
        }
    }
}
