namespace Alsaren.miviVel.Push.Configuration
{
    /// <summary>
    /// Which audio the pusher captures: none of its own, a device, the loopback of the speakers,
    /// or the default mix.
    /// </summary>
    public enum AudioMode
    {
        Normal,
        AudioDevice,
        Loudback,
        Default
    }
}
