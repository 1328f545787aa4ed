// Part of the server stand-in: the upgrade service, done for real on a release folder.
using System.Collections.Generic;
using System.IO;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.miviVel.Protocol.Messages.Upgrade;
using Alsaren.miviVel.Upgrade;
using Newtonsoft.Json;

namespace miviVelServer
{
    /// <summary>
    /// Answers the upgrade messages from a release folder: its own address, the difference between
    /// the client's file list and the release's files (by MD5), and each release file zipped
    /// (in parts of <see cref="PartSize"/> bytes when larger than that).
    /// </summary>
    public static class UpgradeService
    {
        /// <summary>
        /// Zips larger than this go out as a <see cref="CompositBuffer"/> of parts this size.
        /// </summary>
        public const int PartSize = 1024 * 1024;

        /// <summary>
        /// Adds the upgrade handlers to a started server.
        /// </summary>
        public static void Register(ServerLeaf server, string releaseFolder)
        {
            var url = "127.0.0.1:" + server.Port;
            var root = Path.GetFullPath(releaseFolder);
            server.Handle<GetUpgradeUrlRequest>(request => new GetUpgradeUrlResult { UpgradeUrl = url });
            server.Handle<CompareFileVersionsRequest>(request => Compare(root, request.CompareRequestData));
            server.Handle<GetCompressedFileRequest>(request => GetCompressedFile(root, url, request.CompressedFilePath));
        }

        private static CompareFileVersionsResult Compare(string root, string clientFileList)
        {
            var reader = new UpgradeFilePathReader();
            var release = JsonConvert.SerializeObject(reader.StartReader(root));
            var diff = reader.DiffReaderJson(release, string.IsNullOrWhiteSpace(clientFileList) ? "{}" : clientFileList);
            Logger.WriteLineInfo("Upgrade: {0} file(s) to add or remove", diff.Count);
            return new CompareFileVersionsResult { CompareResultData = JsonConvert.SerializeObject(diff) };
        }

        private static GetCompressedFileResult GetCompressedFile(string root, string url, string compressedFilePath)
        {
            var relative = compressedFilePath ?? string.Empty;
            if (relative.StartsWith(url + "/"))
            {
                relative = relative.Substring(url.Length + 1);
            }
            if (relative.EndsWith(".zip"))
            {
                relative = relative.Substring(0, relative.Length - 4);
            }
            var file = Path.GetFullPath(Path.Combine(root, relative.Replace('\\', Path.DirectorySeparatorChar)));
            if (!file.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar) || !File.Exists(file))
            {
                Logger.WriteLineWarn("Upgrade: no release file {0}", compressedFilePath);
                return new GetCompressedFileResult();
            }
            var zip = Path.GetTempFileName();
            try
            {
                ZipHelper.ZipFile(Path.GetFileName(file), File.OpenRead(file), zip);
                var bytes = File.ReadAllBytes(zip);
                Logger.WriteLineInfo("Upgrade: sending {0} ({1} bytes zipped)", relative, bytes.Length);
                return new GetCompressedFileResult { CompressedFileData = ToBuffer(bytes) };
            }
            finally
            {
                File.Delete(zip);
            }
        }

        private static DataBuffer ToBuffer(byte[] bytes)
        {
            if (bytes.Length <= PartSize)
            {
                return new ByteBuffer(bytes);
            }
            var parts = new List<DataBuffer>();
            for (var offset = 0; offset < bytes.Length; offset += PartSize)
            {
                var part = new byte[System.Math.Min(PartSize, bytes.Length - offset)];
                System.Array.Copy(bytes, offset, part, 0, part.Length);
                parts.Add(new ByteBuffer(part));
            }
            return new CompositBuffer(parts);
        }
    }
}
