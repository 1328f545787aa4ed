namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// The kind of file a wonderful case holds.
    /// </summary>
    public enum TerminalFileType
    {
        /// <summary>Images.</summary>
        Image,
        /// <summary>A video.</summary>
        Video
    }
}
