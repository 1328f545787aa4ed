/*
 * Writes timestamped log lines to a per-day file. PushLogger is a static facade that adds a level
 * tag and the managed thread id, then forwards to one PushLoggerEngine; messages are dropped until
 * Initialize creates the engine. The engine serializes writes under a lock and flushes after every
 * line. When the day changes, it reopens a file named by date and pid.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace PushApp.Helpers
{
    class PushLogger
    {
        private static PushLoggerEngine _engine;

        #region Constructors

        /// <summary>
        /// Calling Initialize again replaces the engine. Lines written before the first call are
        /// discarded.
        /// </summary>
        public static void Initialize(string logPath, int pid)
        {
            _engine = new PushLoggerEngine(logPath, pid);
            WriteLineInfo("PushApp Started");
            WriteLineInfo("PushApp Log Path:" + logPath);
        }
        #endregion

        #region Public Methods

        public static void WriteLineInfo(string msg)
        {
            // The null-conditional call makes logging a no-op before Initialize, so code that runs
            // earlier logs nothing.
            _engine?.Write("[INFO][Thread:" + Thread.CurrentThread.ManagedThreadId + "]" + msg);
        }

        public static void WriteLineWarn(string msg)
        {
            _engine?.Write("[WARN][Thread:" + Thread.CurrentThread.ManagedThreadId + "]" + msg);
        }

        public static void WriteLineError(string msg)
        {
            _engine?.Write("[ERROR][Thread:" + Thread.CurrentThread.ManagedThreadId + "]" + msg);
        }

        #endregion
    }

    class PushLoggerEngine : IDisposable
    {
        private StreamWriter _logWriter;
        private DateTime _date;
        private bool _disposed;
        private string _logPath;
        /// <summary>
        /// Guards both the day check and the write. Lines from several threads therefore do not
        /// interleave, and only one thread reopens the file at rollover.
        /// </summary>
        private readonly object _mutex = new object();

        private readonly int _pid;

        ~PushLoggerEngine()
        {
            DoDispose();
        }

        private void DoDispose()
        {
            if (!_disposed)
            {
                _logWriter?.Dispose();
                _disposed = true;
            }
        }

        public PushLoggerEngine(string logPath, int pid)
        {
            _pid = pid;
            InitializeLogger(logPath);
        }

        private void InitializeLogger(string logPath)
        {
            _logPath = logPath;

            string logDir;
            if (string.IsNullOrEmpty(_logPath))
            {
                // An empty path falls back to a Logs folder under the application base directory.
                logDir = Path.Combine(AppContext.BaseDirectory, "Logs");
            }
            else
            {
                logDir = _logPath;
            }

            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            // 创建实例文件名
            string strIns = $"{DateTime.Now.ToString("yyyyMMdd")}{_pid}";
            // The date and pid are joined without a separator. Pid 1234 gives "Log_" + the
            // eight-digit date + "1234-TrainingPushApp.log", so there is one file per process per
            // day.
            string strBaseFileName = "Log_" + strIns + "-TrainingPushApp.log";
            string strLogFileName = Path.Combine(logDir, strBaseFileName);

            if (!File.Exists(strLogFileName))
            {
                _logWriter?.Dispose();
            }

            _date = DateTime.Today;
            // Append keeps earlier lines when a file with the same name is reopened.
            // FileShare.ReadWrite lets other programs read or write the file while it is open.
            var fileOut = new FileStream(strLogFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            _logWriter = new StreamWriter(fileOut);
        }

        #region Public Methods

        /// <summary>
        /// 写入基本日志
        /// </summary>
        /// <param name="msg"></param>
        public void Write(string msg)
        {
            lock (_mutex)
            {
                // 日志换天
                if (DateTime.Today != _date)
                {
                    InitializeLogger(_logPath);
                }

                try
                {
                    DateTime n = DateTime.Now;
                    StringBuilder strLog = new StringBuilder();
                    // Each line starts with "[yyyyMMddHHmmss,mmm]-", with milliseconds padded to
                    // three digits, so 7 ms becomes "007".
                    strLog.Append(string.Format("[{0:yyyyMMddHHmmss},{1:d3}]-", n, n.Millisecond));
                    strLog.Append(msg);

                    // Any write failure is swallowed so logging never throws into the caller; the
                    // line is then lost.
                    _logWriter.WriteLine(strLog.ToString());
                    // Flushing every line keeps the file current if the process ends without
                    // Dispose.
                    _logWriter.Flush();
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

        public void Dispose()
        {
            // DoDispose releases the writer only once, and GC.SuppressFinalize then keeps the
            // finalizer from running.
            DoDispose();
            GC.SuppressFinalize(this);
        }
    }
}
