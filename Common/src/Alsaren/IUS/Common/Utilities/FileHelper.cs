using System.IO;

namespace Alsaren.IUS.Common.Utilities
{
    /// <summary>
    /// Small file operations.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Deletes the file when it exists; a missing file is not an error.
        /// </summary>
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
