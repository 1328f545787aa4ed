using System;

namespace Alsaren.IUS.Common.Log
{
    /// <summary>
    /// Writes log lines to the console (smallest version; the Leaf/Logger work replaces it).
    /// </summary>
    public static class Logger
    {
        /// <summary>Writes a debug line.</summary>
        public static void WriteLineDebug(string message) => Write("DEBUG", message);

        /// <summary>Writes an information line.</summary>
        public static void WriteLineInfo(string message) => Write("INFO", message);

        /// <summary>Writes a warning line.</summary>
        public static void WriteLineWarn(string message) => Write("WARN", message);

        /// <summary>Writes an error line.</summary>
        public static void WriteLineError(string message) => Write("ERROR", message);

        /// <summary>Writes a user operation line.</summary>
        public static void WriteUserOperationLog(string message) => Write("USER", message);

        private static void Write(string level, string message)
        {
            Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{level}] {message}");
        }
    }
}
