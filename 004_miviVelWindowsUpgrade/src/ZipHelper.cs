/*
 * Wraps SharpCompress to zip a single stream into a file, zip a whole folder into memory, and
 * extract archives from a stream or a file. Both extract methods write only file entries, keep
 * their paths and overwrite existing files. Before writing, each entry is checked with
 * EnsureEntryInsideDirectory so none lands outside the output folder.
 */
using System;
using System.IO;
using System.Text;
using SharpCompress.Archives;
using SharpCompress.Archives.Zip;
using SharpCompress.Common;
using SharpCompress.Compressors.Deflate;
using SharpCompress.Readers;
using SharpCompress.Writers;

namespace miviVel.Windows.Upgrade
{
    using System;
    using SharpCompress.Archives;
    using SharpCompress.Archives.Zip;
    using SharpCompress.Common;
    using SharpCompress.Compressors.Deflate;
    using SharpCompress.Readers;
    using SharpCompress.Writers;

    public class ZipHelper
    {
        private ZipHelper()
        {

        }
        /// <summary>
        /// filePath is only the entry name inside the archive. fileStream is closed after a
        /// successful save, and an existing zip file is replaced.
        /// </summary>
        public static void ZipFile(string filePath, Stream fileStream, string zipFile)
        {
            var encoding = new ArchiveEncoding {Default = Encoding.GetEncoding("utf-8")};

            var option = new WriterOptions(CompressionType.Deflate)
            {
                ArchiveEncoding = encoding,
                LeaveStreamOpen = false
            };
            // Entries are written with Deflate at BestSpeed and UTF-8 names.
            using (var zip = ZipArchive.Create())
            {
                zip.AddEntry(filePath, fileStream);
                zip.DeflateCompressionLevel = CompressionLevel.BestSpeed;
                using (var fs = new FileStream(zipFile, FileMode.Create, FileAccess.Write))
                {
                    try
                    {
                        zip.SaveTo(fs, option);
                        fileStream.Close();
                    }
                    catch (Exception ex)
                    {
                        // Wraps any save error in a plain Exception whose message carries the
                        // original exception text.
                        throw new Exception($"Create zip fault!{ex}");
                    }
                }
            }
        }
        public static MemoryStream GetZipMemberStream(string inDirectory)
        {
            var encoding = new ArchiveEncoding { Default = Encoding.GetEncoding("utf-8") };

            // LeaveStreamOpen true keeps the MemoryStream usable after SaveTo. It is rewound to
            // position 0, and the caller owns and disposes it.
            var option = new WriterOptions(CompressionType.Deflate)
            {
                ArchiveEncoding = encoding,
                LeaveStreamOpen = true
            };
            using (var zip = ZipArchive.Create())
            {
                zip.AddAllFromDirectory(inDirectory + "\\");
                zip.DeflateCompressionLevel = CompressionLevel.BestSpeed;
                var ms = new MemoryStream();
                try
                {
                    zip.SaveTo(ms, option);
                }
                catch (Exception ex)
                {
                    throw new Exception($"Create zip fault!{ex}");
                }

                ms.Seek(0, SeekOrigin.Begin);
                return ms;
            }
        }

        public static void DecompressionMS(Stream stream, string outDirectory)
        {
            // A null stream extracts nothing. Otherwise the stream must be seekable, because
            // reading starts from position 0.
            if (stream == null)
            {
                return;
            }
            var encoding = new ArchiveEncoding { Default = Encoding.GetEncoding("utf-8") };

            var option = new ReaderOptions()
            {
                ArchiveEncoding = encoding,
                LeaveStreamOpen = false
            };
            stream.Seek(0, SeekOrigin.Begin);
            var archive = ArchiveFactory.Open(stream);
            foreach (var entry in archive.Entries)
            {
                if (!entry.IsDirectory)
                {
                    // An entry that escapes the folder throws before it is written, but entries
                    // written before it stay on disk.
                    EnsureEntryInsideDirectory(outDirectory, entry.Key);
                    entry.WriteToDirectory(outDirectory, new ExtractionOptions
                    {
                        ExtractFullPath = true,
                        Overwrite = true
                    });
                }
            }
        }
        public static void Decompression(string zipFile, string outDirectory)
        {
            // A missing zip file is ignored without error.
            if (File.Exists(zipFile))
            {
                var encoding = new ArchiveEncoding { Default = Encoding.GetEncoding("utf-8") };

                var option = new ReaderOptions()
                {
                    ArchiveEncoding = encoding,
                    LeaveStreamOpen = false
                };
                using (var archive = ArchiveFactory.Open(zipFile))
                foreach (var entry in archive.Entries)
                {
                    if (!entry.IsDirectory)
                    {
                        EnsureEntryInsideDirectory(outDirectory, entry.Key);
                        entry.WriteToDirectory(outDirectory, new ExtractionOptions
                        {
                            ExtractFullPath = true,
                            Overwrite = true
                        });
                    }
                }
            }
        }

        private static void EnsureEntryInsideDirectory(string outDirectory, string entryKey)
        {
            // An empty output folder means the current directory. The trailing separator keeps
            // "C:\out" from also accepting "C:\out2\x".
            var root = Path.GetFullPath(string.IsNullOrEmpty(outDirectory) ? "." : outDirectory);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // GetFullPath resolves "..": for output "C:\out", the entry "..\x.dll" becomes
            // "C:\x.dll", which does not start with "C:\out\" and so throws. The comparison
            // ignores case, as Windows paths do.
            var target = Path.GetFullPath(Path.Combine(root, entryKey ?? string.Empty));
            if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new ExtractionException($"Entry {entryKey} is outside of the destination directory.");
            }
        }


    }
}
