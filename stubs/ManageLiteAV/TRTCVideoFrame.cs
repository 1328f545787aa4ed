// Stand-in for ManageLiteAV, the TRTC real-time video SDK, which no registry serves.
namespace ManageLiteAV
{
    /// <summary>
    /// A rendered video frame: size in pixels and its pixel bytes.
    /// </summary>
    public class TRTCVideoFrame
    {
        /// <summary>
        /// Width in pixels.
        /// </summary>
        public uint width { get; set; }

        /// <summary>
        /// Height in pixels.
        /// </summary>
        public uint height { get; set; }

        /// <summary>
        /// The pixel bytes.
        /// </summary>
        public byte[] data { get; set; }
    }
}
