// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
using System;
using System.IO;

namespace NT
{
    /// <summary>
    /// The SDK's log settings (64-bit build).
    /// </summary>
    public class NTSmartLog_x64
    {
        /// <summary>
        /// Only the derived 32-bit binding is built from this class.
        /// </summary>
        protected NTSmartLog_x64()
        {
        }

        /// <summary>
        /// Sets the folder the SDK logs to and writes its log file "smart_sdk.log" there; fails
        /// when the folder does not exist.
        /// </summary>
        public static uint NT_SL_SetPath(string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                return 1;
            }
            File.AppendAllText(Path.Combine(path, "smart_sdk.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} log path set{Environment.NewLine}");
            return 0;
        }
    }
}
