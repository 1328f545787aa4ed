/*
 * Wraps SharpCompress to build zip archives with UTF-8 entry names and Deflate at its fastest
 * level, and to unpack archives from a stream or a file. The three folder-based builders add
 * everything under a directory; the builders differ in whether output goes to a file or to a
 * MemoryStream left open for the caller. The two extractors skip directory entries and check that
 * each entry resolves inside the output directory before writing it. They keep each entry's
 * relative folders and overwrite existing files. RunUpgrade unpacks its downloads through
 * DecompressionMS.
 */
using System;
using System.IO;
using System.Text;
using SharpCompress.Archives;
using SharpCompress.Archives.Zip;
using SharpCompress.Common;
using SharpCompress.Common.Zip;
using SharpCompress.Compressors.Deflate;
using SharpCompress.Readers;
using SharpCompress.Writers;

namespace Alsaren.miviVel.Upgrade
{
    public class ZipHelper
    {
        /// <summary>
        /// Only static members are used; the private constructor blocks instances.
        /// </summary>
        private ZipHelper()
        {
        }

        /// <summary>
        /// Resolves the entry key against the output folder and throws InvalidDataException when
        /// the result lies outside it. Example: key ..\x.dll under C:\Out resolves to C:\x.dll,
        /// fails the C:\Out\ prefix test, and stops the extraction at that entry; entries already
        /// written stay on disk. A null key resolves to the folder itself, which lacks the trailing
        /// separator and also fails.
        /// </summary>
        private static void EnsureEntryInDirectory(string entryKey, string outDirectory)
        {
            var root = Path.GetFullPath(outDirectory).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            var target = Path.GetFullPath(Path.Combine(outDirectory, entryKey ?? string.Empty));
            if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("Invalid archive entry path: " + entryKey);
            }
        }

        /// <summary>
        /// 将文件夹下的文件压缩成ZIP格式
        /// </summary>
        /// <param name="inDirectory"></param>
        /// <param name="zipFile"></param>
        public static void Zips(string inDirectory, string zipFile)
        {
            ArchiveEncoding archiveEncoding = new ArchiveEncoding();
            archiveEncoding.Default = Encoding.GetEncoding("utf-8");
            WriterOptions zipWriterOptions =
                new WriterOptions(CompressionType.Deflate);
            zipWriterOptions.ArchiveEncoding = archiveEncoding;
            zipWriterOptions.LeaveStreamOpen = false;
            using (var archive = ZipArchive.Create())
            {
                archive.AddAllFromDirectory(inDirectory + @"\");
                archive.DeflateCompressionLevel = CompressionLevel.BestSpeed;
                using (FileStream fs = new FileStream(zipFile, FileMode.Create,
                    FileAccess.Write))
                {
                    try
                    {
                       archive.SaveTo(fs, zipWriterOptions);
                    }
                    catch (Exception e)
                    {
                        throw new Exception($"Create zip fault!{e}");
                    }
                }
            }
        }

        /// <summary>
        /// Writes a single entry named filePath, holding the contents of fileStream, into zipFile.
        /// This method closes fileStream itself only after a successful save.
        /// </summary>
        public static void ZipFile(string filePath, System.IO.Stream fileStream, string zipFile)
        {
            ArchiveEncoding archiveEncoding = new ArchiveEncoding();
            archiveEncoding.Default = Encoding.GetEncoding("utf-8");
            WriterOptions zipWriterOptions =
                new WriterOptions(CompressionType.Deflate);
            zipWriterOptions.ArchiveEncoding = archiveEncoding;
            zipWriterOptions.LeaveStreamOpen = false;
            using (var archive = ZipArchive.Create())
            {
                archive.AddEntry(filePath, fileStream);
                archive.DeflateCompressionLevel = CompressionLevel.BestSpeed;
                using (FileStream fs = new FileStream(zipFile, FileMode.Create,
                    FileAccess.Write))
                {
                    try
                    {
                        archive.SaveTo(fs, zipWriterOptions);
                        fileStream.Close();
                    }
                    catch (Exception e)
                    {
                        throw new Exception($"Create zip fault!{e}");
                    }
                }
            }
        }


        /// <summary>
        /// 将文件夹下的文件压缩成ZIP格式 输出到内存流
        /// </summary>
        /// <param name="inDirectory"></param>
        public static MemoryStream GetZipMS(string inDirectory)
        {
            ArchiveEncoding archiveEncoding = new ArchiveEncoding();
            archiveEncoding.Default = Encoding.GetEncoding("utf-8");
            WriterOptions zipWriterOptions =
                new WriterOptions(CompressionType.Deflate);
            zipWriterOptions.ArchiveEncoding = archiveEncoding;
            zipWriterOptions.LeaveStreamOpen = true;
            using (var archive = ZipArchive.Create())
            {
                archive.AddAllFromDirectory(inDirectory + @"\");
                archive.DeflateCompressionLevel = CompressionLevel.BestSpeed;
                MemoryStream ms = new MemoryStream();
                try
                {
                    archive.SaveTo(ms, zipWriterOptions);
                }
                catch (Exception e)
                {
                    throw new Exception($"Create zip fault!{e}");
                }

                ms.Seek(0, SeekOrigin.Begin);
                return ms;
            }
        }

        /// <summary>
        /// 专门针对单个文件夹+文件压缩使用的方法
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Stream DecompressionSingleFile(System.IO.Stream stream)
        {
            if (stream != null)
            {
                ArchiveEncoding archiveEncoding = new ArchiveEncoding();
                archiveEncoding.Default = Encoding.GetEncoding("utf-8");
                ReaderOptions readerOptions = new ReaderOptions();
                readerOptions.ArchiveEncoding = archiveEncoding;
                readerOptions.LeaveStreamOpen = false;

                var archive = ArchiveFactory.Open(stream);
                foreach (var entry in archive.Entries)
                {
                    if (!entry.IsDirectory)
                    {
                        MemoryStream targetStream = new MemoryStream();
                        entry.WriteTo(targetStream);
                        targetStream.Seek(0, SeekOrigin.Begin);
                        return targetStream;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the same output as GetZipMS: every file under inDirectory in a rewound
        /// MemoryStream owned by the caller.
        /// </summary>
        public static MemoryStream GetZipMemberStream(string inDirectory)
        {
            ArchiveEncoding archiveEncoding = new ArchiveEncoding();
            archiveEncoding.Default = Encoding.GetEncoding("utf-8");
            WriterOptions zipWriterOptions =
                new WriterOptions(CompressionType.Deflate);
            zipWriterOptions.ArchiveEncoding = archiveEncoding;
            zipWriterOptions.LeaveStreamOpen = true;
            using (var archive = ZipArchive.Create())
            {
                archive.AddAllFromDirectory(inDirectory + @"\");
                archive.DeflateCompressionLevel = CompressionLevel.BestSpeed;
                MemoryStream ms = new MemoryStream();
                try
                {
                    archive.SaveTo(ms, zipWriterOptions);
                }
                catch (Exception e)
                {
                    throw new Exception($"Create zip fault!{e}");
                }

                ms.Seek(0, SeekOrigin.Begin);
                return ms;
            }
        }


        /// <summary>
        /// 内存流解压缩
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="outDirectory"></param>
        public static void DecompressionMS(System.IO.Stream stream, string outDirectory)
        {
            if (stream != null)
            {
                ArchiveEncoding archiveEncoding = new ArchiveEncoding();
                archiveEncoding.Default = Encoding.GetEncoding("utf-8");
                ReaderOptions readerOptions = new ReaderOptions();
                readerOptions.ArchiveEncoding = archiveEncoding;
                readerOptions.LeaveStreamOpen = false;
                stream.Seek(0, SeekOrigin.Begin);
                var archive = ArchiveFactory.Open(stream);
                foreach (var entry in archive.Entries)
                {
                    if (!entry.IsDirectory)
                    {
                        EnsureEntryInDirectory(entry.Key, outDirectory);
                        entry.WriteToDirectory(outDirectory, new ExtractionOptions()
                        {
                            ExtractFullPath = true,
                            Overwrite = true
                        });
                    }
                }
            }
        }


        /// <summary>
        /// 解压缩
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="outDirectory"></param>
        public static void Decompression(string zipFile, string outDirectory)
        {
            if (File.Exists(zipFile))
            {
                ArchiveEncoding archiveEncoding = new ArchiveEncoding();
                archiveEncoding.Default = Encoding.GetEncoding("utf-8");
                ReaderOptions readerOptions = new ReaderOptions();
                readerOptions.ArchiveEncoding = archiveEncoding;
                readerOptions.LeaveStreamOpen = false;

                using (var archive = ArchiveFactory.Open(zipFile))
                {
                    foreach (var entry in archive.Entries)
                    {
                        if (!entry.IsDirectory)
                        {
                            EnsureEntryInDirectory(entry.Key, outDirectory);
                            entry.WriteToDirectory(outDirectory, new ExtractionOptions()
                            {
                                ExtractFullPath = true,
                                Overwrite = true
                            });
                        }
                    }
                }
            }
        }
    }
}
