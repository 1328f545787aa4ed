// Stand-in for ManageLiteAV, the TRTC real-time video SDK, which no registry serves.
namespace ManageLiteAV
{
    /// <summary>
    /// Receives the frames the SDK renders for a user's stream.
    /// </summary>
    public interface ITRTCVideoRenderCallback
    {
        /// <summary>
        /// Called once per rendered frame.
        /// </summary>
        void onRenderVideoFrame(string userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame);
    }
}
