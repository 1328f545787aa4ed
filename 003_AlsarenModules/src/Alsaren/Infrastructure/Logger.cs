using System;
using System.Diagnostics;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// The modules' log: lines go to the trace listeners (the program adds its log file there).
    /// </summary>
    public static class Logger
    {
        /// <summary>Writes an error line; <paramref name="args"/> fill the format.</summary>
        public static void WriteLineError(string format, params object[] args)
        {
            Write("ERROR", format, args);
        }

        /// <summary>Writes a line whatever the log level.</summary>
        public static void ForceWriteLine(string format, params object[] args)
        {
            Write("INFO", format, args);
        }

        private static void Write(string level, string format, object[] args)
        {
            var text = args == null || args.Length == 0 ? format : string.Format(format, args);
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, text));
        }
    }
}
