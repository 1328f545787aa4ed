using System.IO;

namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// File helpers.
    /// </summary>
    public static class AlsarenIO
    {
        /// <summary>Copies <paramref name="source"/> to <paramref name="destination"/>, making its folder and replacing an older copy.</summary>
        public static void CopyFile(string source, string destination)
        {
            var folder = Path.GetDirectoryName(destination);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.Copy(source, destination, true);
        }
    }
}
