namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// The server's answer to a sign-out. Names the callers spell two ways share one value.
    /// </summary>
    public enum LogoffStatus
    {
        /// <summary>Signed out.</summary>
        Success = 0,
        /// <summary>Failed for an unknown reason.</summary>
        UnknownError = 1,
        /// <summary>Same as <see cref="UnknownError"/>.</summary>
        Unknown = UnknownError
    }
}
