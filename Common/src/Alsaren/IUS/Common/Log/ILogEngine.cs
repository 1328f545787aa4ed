namespace Alsaren.IUS.Common.Log
{
    /// <summary>
    /// Where the <see cref="Logger"/> puts its lines.
    /// </summary>
    public interface ILogEngine
    {
        /// <summary>
        /// Writes one line at the given level.
        /// </summary>
        void Write(LogLevel level, string message);
    }
}
