namespace Alsaren.miviVel.Push.Configuration
{
    /// <summary>
    /// Output frame rate of the pushed stream. The zero value is not Originality, so a pusher that
    /// sets Originality at start does apply it.
    /// </summary>
    public enum FrameRateMode
    {
        Low,
        Originality,
        Custom,
        _25FPS
    }
}
