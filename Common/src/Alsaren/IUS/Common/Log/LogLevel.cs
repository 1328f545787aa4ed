namespace Alsaren.IUS.Common.Log
{
    /// <summary>
    /// The level a log line is written at.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error
    }
}
