namespace Alsaren.Infrastructure
{
    /// <summary>
    /// The modules' name for the product log: every line goes to Common's
    /// <see cref="Alsaren.IUS.Common.Log.Logger"/>.
    /// </summary>
    public static class Logger
    {
        /// <summary>Writes an error line; <paramref name="args"/> fill the format.</summary>
        public static void WriteLineError(string format, params object[] args)
        {
            Alsaren.IUS.Common.Log.Logger.WriteLineError(format, args);
        }

        /// <summary>Writes a line whatever the log level.</summary>
        public static void ForceWriteLine(string format, params object[] args)
        {
            Alsaren.IUS.Common.Log.Logger.WriteLineInfo(format, args);
        }
    }
}
