using System.IO;
using Alsaren.miviVel.Common.Storage.Download;

namespace Alsaren.IUS.Common.IO
{
    /// <summary>
    /// Data kept in a file rather than in memory.
    /// </summary>
    public class FileBuffer : DataBuffer, IDownloadWorker
    {
        /// <summary>The file.</summary>
        public string FilePath { get; }

        /// <summary>Wraps a file.</summary>
        public FileBuffer(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>The file's length.</summary>
        public override long Size => new FileInfo(FilePath).Length;

        /// <summary>The whole file.</summary>
        public override byte[] GetBytes()
        {
            return File.ReadAllBytes(FilePath);
        }

        /// <summary>
        /// <paramref name="count"/> bytes from <paramref name="offset"/>, fewer at the end of the file.
        /// </summary>
        public byte[] ReadBytes(long offset, long count)
        {
            using (var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                stream.Position = offset;
                var bytes = new byte[System.Math.Max(0, System.Math.Min(count, stream.Length - offset))];
                var read = 0;
                while (read < bytes.Length)
                {
                    read += stream.Read(bytes, read, bytes.Length - read);
                }
                return bytes;
            }
        }

        /// <summary>Removes the file.</summary>
        public void DeleteFile()
        {
            File.Delete(FilePath);
        }
    }
}
