// Stand-in for ManageLiteAV, the TRTC real-time video SDK, which no registry serves.
namespace ManageLiteAV
{
    /// <summary>
    /// Which of a user's streams a frame belongs to.
    /// </summary>
    public enum TRTCVideoStreamType
    {
        TRTCVideoStreamTypeBig = 0,
        TRTCVideoStreamTypeSmall = 1,
        TRTCVideoStreamTypeSub = 2
    }
}
