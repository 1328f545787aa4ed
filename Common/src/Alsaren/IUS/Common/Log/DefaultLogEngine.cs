using System;
using System.IO;

namespace Alsaren.IUS.Common.Log
{
    /// <summary>
    /// Writes each line to the console and appends it to a daily file, <c>Logs/yyyyMMdd.log</c>
    /// under the given folder (the program's folder by default).
    /// </summary>
    public class DefaultLogEngine : ILogEngine, IDisposable
    {
        private readonly object _lock = new object();
        private readonly string _folder;
        private bool _disposed;

        /// <summary>
        /// Logs under the program's folder.
        /// </summary>
        public DefaultLogEngine() : this(AppDomain.CurrentDomain.BaseDirectory)
        {
        }

        /// <summary>
        /// Logs under <paramref name="rootFolder"/>.
        /// </summary>
        public DefaultLogEngine(string rootFolder)
        {
            _folder = Path.Combine(rootFolder, "Logs");
        }

        /// <summary>
        /// The file today's lines go to.
        /// </summary>
        public string LogFilePath => Path.Combine(_folder, DateTime.Now.ToString("yyyyMMdd") + ".log");

        /// <summary>
        /// Writes one line; a file that can't be written leaves the console line only.
        /// </summary>
        public void Write(LogLevel level, string message)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}";
            lock (_lock)
            {
                Console.WriteLine(line);
                if (_disposed)
                {
                    return;
                }
                try
                {
                    Directory.CreateDirectory(_folder);
                    File.AppendAllText(LogFilePath, line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        /// <summary>
        /// Stops writing to the file.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                _disposed = true;
            }
        }
    }
}
