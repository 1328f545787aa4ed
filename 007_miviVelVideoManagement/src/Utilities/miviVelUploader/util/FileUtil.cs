using System.IO;

namespace miviVel.Video.Management.Utilities.miviVelUploader.util
{
    /// <summary>
    /// File helpers of the cloud uploaders.
    /// </summary>
    public static class FileUtil
    {
        /// <summary>
        /// The file name of a path, extension included.
        /// </summary>
        public static string getFileName(string filePath)
        {
            return Path.GetFileName(filePath);
        }

        /// <summary>
        /// Opens the file for reading; other readers may open it too.
        /// </summary>
        public static FileStream getFileInputStream(string filePath)
        {
            return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
