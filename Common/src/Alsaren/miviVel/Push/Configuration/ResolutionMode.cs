namespace Alsaren.miviVel.Push.Configuration
{
    /// <summary>
    /// Output resolution of the pushed stream. The zero value is not Custom, so a pusher that
    /// sets Custom at start does apply it.
    /// </summary>
    public enum ResolutionMode
    {
        Low,
        Original,
        Custom,
        _960X540
    }
}
