using Alsaren.miviVel.Push.Configuration;

namespace Alsaren.miviVel.RTC
{
    /// <summary>
    /// The latest frame of one remote user, with the buffer its pixels are copied into.
    /// </summary>
    public class RemoteVideoFrameData
    {
        /// <summary>
        /// The remote user the frames come from.
        /// </summary>
        public string UserId { get; }

        /// <summary>
        /// The buffer that holds a copy of the latest frame's pixels.
        /// </summary>
        public ImageDataBuffer ImageDateBuffer { get; } = new ImageDataBuffer();

        /// <summary>
        /// The latest frame over that buffer; null before the first frame.
        /// </summary>
        public VideoFrameData Data { get; set; }

        /// <summary>
        /// Creates the frame cache of a remote user.
        /// </summary>
        public RemoteVideoFrameData(string userId)
        {
            UserId = userId;
        }
    }
}
