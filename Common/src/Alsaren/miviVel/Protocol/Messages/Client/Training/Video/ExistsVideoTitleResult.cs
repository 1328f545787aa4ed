using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// Whether a title is taken.
    /// </summary>
    public class ExistsVideoTitleResult : Message
    {
        /// <summary>True when a video has the title.</summary>
        public bool Exists { get; set; }

        /// <summary>
        /// The message as a ExistsVideoTitleResult, or null when it is another message.
        /// </summary>
        public static ExistsVideoTitleResult Convert(Message message)
        {
            return message as ExistsVideoTitleResult;
        }
    }
}
