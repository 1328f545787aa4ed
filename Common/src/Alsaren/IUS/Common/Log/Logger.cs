using System;
using System.Collections.Generic;

namespace Alsaren.IUS.Common.Log
{
    /// <summary>
    /// The platform's log. Lines go to the registered engines, or to a <see cref="DefaultLogEngine"/>
    /// under the program's folder while none is registered.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();
        private static readonly List<ILogEngine> _engines = new List<ILogEngine>();
        private static ILogEngine _defaultEngine;

        /// <summary>
        /// Adds an engine; from then on the default engine is no longer written to.
        /// </summary>
        public static void RegisterEngine(ILogEngine engine)
        {
            lock (_lock)
            {
                if (engine != null && !_engines.Contains(engine))
                {
                    _engines.Add(engine);
                }
            }
        }

        /// <summary>
        /// Writes a debug line.
        /// </summary>
        public static void WriteLineDebug(string message) => Write(LogLevel.Debug, message);

        /// <summary>
        /// Writes a debug line from a format string.
        /// </summary>
        public static void WriteLineDebug(string format, params object[] args) => Write(LogLevel.Debug, Format(format, args));

        /// <summary>
        /// Writes an information line.
        /// </summary>
        public static void WriteLineInfo(string message) => Write(LogLevel.Info, message);

        /// <summary>
        /// Writes an information line from a format string.
        /// </summary>
        public static void WriteLineInfo(string format, params object[] args) => Write(LogLevel.Info, Format(format, args));

        /// <summary>
        /// Writes a warning line.
        /// </summary>
        public static void WriteLineWarn(string message) => Write(LogLevel.Warn, message);

        /// <summary>
        /// Writes a warning line from a format string.
        /// </summary>
        public static void WriteLineWarn(string format, params object[] args) => Write(LogLevel.Warn, Format(format, args));

        /// <summary>
        /// Writes an error line.
        /// </summary>
        public static void WriteLineError(string message) => Write(LogLevel.Error, message);

        /// <summary>
        /// Writes an error line from a format string.
        /// </summary>
        public static void WriteLineError(string format, params object[] args) => Write(LogLevel.Error, Format(format, args));

        /// <summary>
        /// Writes a line recording what a user did.
        /// </summary>
        public static void WriteUserOperationLog(string operation, string accountName = null) =>
            Write(LogLevel.Info, accountName == null ? "[User] " + operation : $"[User {accountName}] {operation}");

        private static string Format(string format, object[] args)
        {
            try
            {
                return string.Format(format ?? string.Empty, args ?? new object[0]);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(" ", args ?? new object[0]);
            }
        }

        private static void Write(LogLevel level, string message)
        {
            ILogEngine[] engines;
            lock (_lock)
            {
                if (_engines.Count > 0)
                {
                    engines = _engines.ToArray();
                }
                else
                {
                    engines = new[] { _defaultEngine ?? (_defaultEngine = new DefaultLogEngine()) };
                }
            }
            foreach (var engine in engines)
            {
                engine.Write(level, message);
            }
        }
    }
}
