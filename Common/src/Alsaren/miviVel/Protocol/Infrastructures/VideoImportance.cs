namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// How prominently a video is listed.
    /// </summary>
    public enum VideoImportance
    {
        /// <summary>Ordinary.</summary>
        Default,
        /// <summary>Listed first.</summary>
        Important
    }
}
