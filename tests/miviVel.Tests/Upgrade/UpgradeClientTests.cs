/*
 * Runs UpgradeClient against an in-process server that serves a temporary release folder.
 * CheckVersion lists files that differ from those under the application base, RunUpgrade stages
 * them under UpdateTemp, and RestoreFileList records them so they stop showing as changed. The
 * same server is then made to answer with a zip whose entry climbs out of the folder, and is
 * finally disposed; each of these failures must reach the log callback once. Clean clears
 * UpgradeJob, UpdateTemp and FileList.json before and after, as the client works in the base
 * directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.IO;
using Alsaren.miviVel.Protocol.Messages.Upgrade;
using Alsaren.miviVel.Upgrade;
using SharpCompress.Archives.Zip;
using SharpCompress.Common;
using Xunit;

namespace miviVel.Tests.Upgrade
{
    public class UpgradeClientTests
    {
        private static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void UpgradeStagesChangedAndNewFilesFromTheServer()
        {
            var release = Path.Combine(Path.GetTempPath(), "upgrade-release-" + Guid.NewGuid().ToString("N"));
            Clean();
            try
            {
                Write(Base, "UpgradeJob/same.txt", "same");
                Write(Base, "UpgradeJob/changed.txt", "old");
                Write(release, "UpgradeJob/same.txt", "same");
                Write(release, "UpgradeJob/changed.txt", "new");
                // 1.5 MB of seeded random bytes barely compresses, so the zip stays large.
                var big = new byte[1500000];
                new Random(3).NextBytes(big);
                Directory.CreateDirectory(Path.Combine(release, "UpgradeJob", "sub"));
                File.WriteAllBytes(Path.Combine(release, "UpgradeJob", "sub", "new.bin"), big);

                // Port 0 lets the server take a free port, read back through server.Port.
                using (var server = miviVelServer.Program.Start(0, release))
                {
                    var url = "127.0.0.1:" + server.Port;
                    var client = UpgradeClient.Instance;
                    var changes = client.CheckVersion(url);
                    // same.txt matches and is left out; keys are backslash paths under RootPath.
                    Assert.Equal(new[] { @"RootPath\UpgradeJob\changed.txt", @"RootPath\UpgradeJob\sub\new.bin" }, changes.Keys.OrderBy(k => k));

                    var logs = new List<string>();
                    client.RunUpgrade(changes, null, logs.Add);
                    // An empty log means every file was fetched and unpacked.
                    Assert.Empty(logs);
                    var staged = Path.Combine(Base, "UpdateTemp", "UpgradeJob");
                    Assert.Equal("new", File.ReadAllText(Path.Combine(staged, "changed.txt")));
                    // Sent as a CompositBuffer: the zip is larger than one part.
                    Assert.Equal(big, File.ReadAllBytes(Path.Combine(staged, "sub", "new.bin")));
                    Assert.False(File.Exists(Path.Combine(staged, "same.txt")));

                    client.RestoreFileList(changes);
                    // After RestoreFileList, the staged version counts as current, so changed.txt
                    // no longer differs.
                    Assert.DoesNotContain(@"RootPath\UpgradeJob\changed.txt", client.CheckVersion(url).Keys);

                    // A zip whose entry climbs out of the staging folder is refused.
                    server.Handle<GetCompressedFileRequest>(r => new GetCompressedFileResult { CompressedFileData = new ByteBuffer(EscapingZip()) });
                    client.RunUpgrade(new Dictionary<string, UpgradeFileInfo> { [@"RootPath\UpgradeJob\evil.txt"] = new UpgradeFileInfo() }, null, logs.Add);
                    Assert.Single(logs);
                    // ../../ from the staging folder would lead to the base directory, so that is
                    // where the file must not appear.
                    Assert.False(File.Exists(Path.Combine(Base, "evil.txt")));

                    // With the server gone, a file that can't be fetched is logged, not skipped.
                    server.Dispose();
                    logs.Clear();
                    client.RunUpgrade(new Dictionary<string, UpgradeFileInfo> { [@"RootPath\UpgradeJob\gone.txt"] = new UpgradeFileInfo() }, null, logs.Add);
                    Assert.Single(logs);
                }
            }
            finally
            {
                Clean();
                Directory.Delete(release, true);
            }
        }

        /// <summary>
        /// Builds a deflate zip in memory with one one-byte entry named ../../evil.txt.
        /// </summary>
        private static byte[] EscapingZip()
        {
            using (var archive = ZipArchive.Create())
            using (var ms = new MemoryStream())
            {
                archive.AddEntry("../../evil.txt", new MemoryStream(new byte[] { 1 }));
                archive.SaveTo(ms, new SharpCompress.Writers.WriterOptions(CompressionType.Deflate));
                return ms.ToArray();
            }
        }

        private static void Write(string root, string relative, string text)
        {
            var path = Path.Combine(root, relative);
            // Parent folders are created first, as the relative paths are nested.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private static void Clean()
        {
            foreach (var dir in new[] { "UpgradeJob", "UpdateTemp" })
            {
                if (Directory.Exists(Path.Combine(Base, dir)))
                {
                    Directory.Delete(Path.Combine(Base, dir), true);
                }
            }
            // FileList.json is deleted too, so each run starts without recorded versions.
            File.Delete(Path.Combine(Base, "FileList.json"));
        }
    }
}
