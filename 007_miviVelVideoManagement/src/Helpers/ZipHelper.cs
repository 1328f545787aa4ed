/*
 * Wraps SharpCompress to build zip archives from a directory or a single stream, written to a file
 * or to memory, and to extract archives into a folder. Every writer uses Deflate at BestSpeed with
 * UTF-8 entry names. Both folder extractors pass each entry through IsInsideDirectory, so an entry
 * whose key resolves outside the output folder is skipped without error. The class has only static
 * methods, and its private constructor blocks instances.
 */
using SharpCompress.Archives;
using SharpCompress.Archives.Zip;
using SharpCompress.Common;
using SharpCompress.Compressors.Deflate;
using SharpCompress.Readers;
using SharpCompress.Writers;
using System;
using System.IO;
using System.Text;

namespace miviVel.Video.Management.Helpers
{
    public class ZipHelper
    {
        private ZipHelper() { }

        public static void Zips(string inDirectory, string zipFile)
        {
            // UTF-8 keeps entry names with non-ASCII characters readable.
            var archiveEncoding = new ArchiveEncoding();
            archiveEncoding.Default = Encoding.GetEncoding("utf-8");
            var writeOptions = new WriterOptions(CompressionType.Deflate);
            writeOptions.ArchiveEncoding = archiveEncoding;
            writeOptions.LeaveStreamOpen = false;


            using (var zip = ZipArchive.Create())
            {
                // The trailing separator (this platform's) is appended so entry keys come out
                // relative to inDirectory rather than starting with a separator.
                zip.AddAllFromDirectory(inDirectory.TrimEnd('\\', '/') + Path.DirectorySeparatorChar);
                // 设置 Zip 压缩等级
                zip.DeflateCompressionLevel = CompressionLevel.BestSpeed;
                // FileMode.Create truncates an existing zipFile before saving, so a failed save
                // leaves a broken or empty file behind.
                using (var file = new FileStream(zipFile, FileMode.Create, FileAccess.Write))
                {
                    try
                    {
                        zip.SaveTo(file, writeOptions);
                    }
                    catch (Exception ex)
                    {
                        // The original exception becomes part of the message text and is not set
                        // as InnerException.
                        throw new Exception(string.Format("Create zip fault!{0}", ex));
                    }
                }
            }
        }

        /// <summary>
        /// filePath is used as-is as the name of the single entry, and its contents come from
        /// fileStream.
        /// </summary>
        public static void ZipFile(string filePath,Stream fileStream, string zipFile)
        {
            var archiveEncoding = new ArchiveEncoding();
            archiveEncoding.Default = Encoding.GetEncoding("utf-8");
            var writeOptions = new WriterOptions(CompressionType.Deflate);
            writeOptions.ArchiveEncoding = archiveEncoding;
            writeOptions.LeaveStreamOpen = false;


            using (var zip = ZipArchive.Create())
            {

                // The entry's stream is read only when the archive is saved, so fileStream must
                // stay open until SaveTo.
                zip.AddEntry(filePath, fileStream);
                // 设置 Zip 压缩等级
                zip.DeflateCompressionLevel = CompressionLevel.BestSpeed;
                using (var file = new FileStream(zipFile, FileMode.Create, FileAccess.Write))
                {
                    try
                    {
                        zip.SaveTo(file, writeOptions);
                        // The caller's stream is closed only on success; if saving fails it stays
                        // open.
                        fileStream.Close();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("Create zip fault!{0}", ex));
                    }
                }
            }
        }


        public static MemoryStream GetZipMS(string inDirectory)
        {
            var archiveEncoding = new ArchiveEncoding();
            archiveEncoding.Default = Encoding.GetEncoding("utf-8");
            var writeOptions = new WriterOptions(CompressionType.Deflate);
            writeOptions.ArchiveEncoding = archiveEncoding;
            // LeaveStreamOpen is true so the MemoryStream is still usable after SaveTo.
            writeOptions.LeaveStreamOpen = true;

            using (var zip = ZipArchive.Create())
            {
                zip.AddAllFromDirectory(inDirectory.TrimEnd('\\', '/') + Path.DirectorySeparatorChar);
                // 设置 Zip 压缩等级
                zip.DeflateCompressionLevel = CompressionLevel.BestSpeed;
                MemoryStream memoryStream = new MemoryStream();
                try
                {
                    zip.SaveTo(memoryStream, writeOptions);
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Create zip fault!{0}", ex));
                }
                // The stream is rewound so the caller reads the archive from its first byte, and
                // the caller owns and disposes it.
                memoryStream.Seek(0, SeekOrigin.Begin);
                return memoryStream;
            }
        }

        /// <summary>
        /// Returns the contents of the first non-directory entry in the archive, or null when the
        /// stream is null or holds no files. The input must already be positioned at the archive
        /// start, because it is not rewound here. The returned stream is left at the end of the
        /// written data, so callers must rewind it before reading.
        /// </summary>
        public static Stream DecompressionSingleFile(Stream stream)
        {
            if (stream != null)
            {
                var archiveEncoding = new ArchiveEncoding();
                archiveEncoding.Default = Encoding.GetEncoding("utf-8");
                var readerOptions = new ReaderOptions();
                readerOptions.ArchiveEncoding = archiveEncoding;
                readerOptions.LeaveStreamOpen = false;

                var archive = ArchiveFactory.Open(stream);

                foreach (var entry in archive.Entries)
                {
                    if (!entry.IsDirectory)
                    {
                        MemoryStream mem = new MemoryStream();
                        entry.WriteTo(mem);
                        return mem;
                    }
                }
                
            }
            return null;
        }

        /// <summary>
        /// Builds the same in-memory archive as GetZipMS, returned rewound and owned by the caller.
        /// </summary>
        public static MemoryStream GetZipMemberStream(string inDirectory)
        {
            var archiveEncoding = new ArchiveEncoding();
            archiveEncoding.Default = Encoding.GetEncoding("utf-8");
            var writeOptions = new WriterOptions(CompressionType.Deflate);
            writeOptions.ArchiveEncoding = archiveEncoding;
            writeOptions.LeaveStreamOpen = true;

            using (var zip = ZipArchive.Create())
            {
                zip.AddAllFromDirectory(inDirectory.TrimEnd('\\', '/') + Path.DirectorySeparatorChar);
                // 设置 Zip 压缩等级
                zip.DeflateCompressionLevel = CompressionLevel.BestSpeed;
                MemoryStream memoryStream = new MemoryStream();
                try
                {
                    zip.SaveTo(memoryStream, writeOptions);
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Create zip fault!{0}", ex));
                }
                memoryStream.Seek(0, SeekOrigin.Begin);
                return memoryStream;
            }
        }

        /// <summary>
        /// Extracts every file entry under outDirectory, overwriting existing files and keeping
        /// each entry's folder path. The stream is rewound first, so it must be seekable.
        /// </summary>
        public static void DecompressionMS(Stream stream, string outDirectory)
        {
            if (stream != null)
            {
                var archiveEncoding = new ArchiveEncoding();
                archiveEncoding.Default = Encoding.GetEncoding("utf-8");
                var readerOptions = new ReaderOptions();
                readerOptions.ArchiveEncoding = archiveEncoding;
                readerOptions.LeaveStreamOpen = false;
                stream.Seek(0, SeekOrigin.Begin);
                var archive = ArchiveFactory.Open(stream);
                foreach (var entry in archive.Entries)
                {
                    if (!entry.IsDirectory && IsInsideDirectory(outDirectory, entry.Key))
                    {
                        entry.WriteToDirectory(outDirectory, new ExtractionOptions { Overwrite = true, ExtractFullPath = true });
                    }
                }
            }
        }

        public static void Decompression(string zipFile, string outDirectory)
        {
            // A missing zipFile returns without extracting anything or raising an error.
            if (System.IO.File.Exists(zipFile))
            {
                var archiveEncoding = new ArchiveEncoding();
                archiveEncoding.Default = Encoding.GetEncoding("utf-8");
                var readerOptions = new ReaderOptions();
                readerOptions.ArchiveEncoding = archiveEncoding;
                readerOptions.LeaveStreamOpen = false;

                using (var archive = ArchiveFactory.Open(zipFile))
                {
                    foreach (var entry in archive.Entries)
                    {
                        if (!entry.IsDirectory && IsInsideDirectory(outDirectory, entry.Key))
                        {
                            entry.WriteToDirectory(outDirectory, new ExtractionOptions { Overwrite = true, ExtractFullPath = true });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether an entry would land inside the output folder once its path is fully
        /// resolved. For example, with "C:\out", the key "sub/a.txt" resolves to "C:\out\sub\a.txt"
        /// and is accepted, while "../x.txt" resolves to "C:\x.txt" and is rejected. An empty or
        /// null outDirectory means the current directory.
        /// </summary>
        private static bool IsInsideDirectory(string outDirectory, string entryKey)
        {
            if (string.IsNullOrEmpty(entryKey))
            {
                return false;
            }
            string baseDirectory = Path.GetFullPath(string.IsNullOrEmpty(outDirectory) ? "." : outDirectory);
            // The trailing separator stops a sibling such as "C:\outer" from matching the base
            // "C:\out".
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDirectory += Path.DirectorySeparatorChar;
            }
            // A rooted key makes Combine return the key itself, so it passes only if it already
            // lies under the base.
            string targetPath = Path.GetFullPath(Path.Combine(baseDirectory, entryKey));
            return targetPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase);
        }
    }
}
