namespace Alsaren.miviVel.Push.Configuration
{
    /// <summary>
    /// States a pusher or player reports about its stream.
    /// </summary>
    public enum LiveStatus
    {
        Connecting,
        Connected,
        ConnectionFailed,
        Disconnected,
        Playing,
        ConnectFailed,
        BufferStart,
        Buffering,
        BufferOver,
        Stopping,
        StatusSucceed,
        StatusError,
        StatusClosed,
        CustomData,
        BufferingBegin,
        BufferingProgress,
        BufferingEnd
    }
}
