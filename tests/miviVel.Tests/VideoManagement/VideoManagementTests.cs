/*
 * Drives the video-management client end to end against local servers: a protocol server started
 * per test for sign-in, listing and deleting videos, and a local VOD server for chunked uploads
 * that are broken off and then resumed from their recorder files. Each test gets its own temporary
 * folder, created in the constructor and deleted with its contents in Dispose. The shared
 * AppManager is cleared before and after each test so registered managers do not carry over, and
 * the login manager is registered up front for the first test to fetch. Further tests render QR
 * codes and compare them module by module, zip a batch of codes, and write then read back an Excel
 * sheet of viewers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures;
using miviVel.Video.Management.Helpers;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.Models;
using miviVel.Video.Management.Utilities;
using miviVel.Video.Management.Utilities.CustomUploader;
using miviVel.Video.Management.Utilities.miviVelUploader;
using miviVelServer;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using QRCodeGenerator = QRCoder.QRCodeGenerator;
using QRCodeHelper = miviVel.Video.Management.Helpers.QRCodeHelper;
using SharpCompress.Archives.Zip;
using TencentCloud.Vod.V20180717.Models;
using VodHttpServer;
using Xunit;

namespace miviVel.Tests.VideoManagement
{
    public class VideoManagementTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID in "N" format names the folder, so separate runs and tests do not share
        /// files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vm-" + Guid.NewGuid().ToString("N"));

        public VideoManagementTests()
        {
            Directory.CreateDirectory(_folder);
            // Clearing before registering drops any manager an earlier test left behind.
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<ILoginManager>(new LoginManager());
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
            // The recursive delete also removes the vod, cos and codes subfolders and recorder
            // files written under the folder.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task LogsInThenAddsListsAndDeletesVideosOnTheServer()
        {
            // The server is asked for port 0 and its real port is read back through server.Port.
            // The last argument is the account and password pair that the sign-in below accepts,
            // and the VideoService URL and provider come back in the asserts.
            using (var server = miviVelServer.Program.Start(0, _folder, new VideoService("teacher", "http://127.0.0.1:1", "Custom"), "teacher:secret"))
            {
                var client = new miviVelClientManager("127.0.0.1:" + server.Port);
                // Registering the client in AppManager is what links the login manager, fetched
                // next, to this server.
                AppManager.Instance.RegisterManager<IvCloudClientManager>(client);
                var login = AppManager.Instance.GetManager<ILoginManager>();
                LoginArgs answer = null;
                // The handler keeps only the latest LoginArgs, so each assert reads the answer of
                // the call just made.
                login.Login += (s, e) => answer = e;

                // A wrong password comes first, to show that a failed sign-in leaves Logined
                // false.
                await login.LoginAsync(1, "teacher", "wrong", LoginSource.UIManagement);
                // The sign-in's answer is the status the login page switches on to show its message.
                Assert.Equal(LoginStatus.PasswordIsIncorrect, answer.LoginStatus);
                Assert.False(login.Logined);

                await login.LoginAsync(1, "teacher", "secret", LoginSource.UIManagement);
                Assert.Equal(LoginStatus.Success, answer.LoginStatus);
                Assert.True(login.Logined);
                // After sign-in the client holds the upload URL and storage provider given to
                // VideoService when the server started.
                Assert.Equal("http://127.0.0.1:1", client.UploadInfo.Url);
                Assert.Equal("Custom", (await client.GetVideoSettingInfoFromServerAsync()).StorageProvider);
                Assert.True(await client.CreateWonderfulCase("Case", "teacher", "", new List<string>(), "v", TerminalFileType.Video,
                    BestCasePermissions.Personal, "", "", "40", GenderType.Male, "Liver", ""));

                // The permission sent here is Public, and the listing reports it back as the
                // video's Description text.
                var id = await client.UploadVideo("", "Liver scan", "", 12, "", "http://127.0.0.1:1/v.mp4", VideoImportance.Default,
                    VideoPermissions.Public, DateTime.Now, DateTime.Now, new List<VideoLinkItemInfo>(), new List<string>(), CurrencyType.RMB, 0);
                Assert.NotEmpty(id);
                // Searching "Liver" matches the title "Liver scan", and Assert.Single passes only
                // if exactly one video matches.
                var video = Assert.Single(await client.GetVideoList("Liver", 0, 20));
                Assert.Equal(id, video.Id);
                Assert.Equal("Public", video.Description);
                await client.DeleteVideo(id);
                // An empty filter lists everything, so an empty result shows the deletion reached
                // the server.
                Assert.Empty(await client.GetVideoList("", 0, 20));

                // Signing in again with remember-password off drops the password saved before.
                await login.LoginAsync(1, "teacher", "secret", LoginSource.UIManagement, false);
                Assert.Equal(LoginStatus.Success, answer.LoginStatus);
                // Only the saved password is cleared, and the profile field is read under its name
                // as it stands.
                Assert.Equal(string.Empty, login.ProfileOfLastLogin.AccountPassord);
                client.Dispose();
            }
        }

        [Fact]
        public async Task ClassVisibleVideoIsListed()
        {
            using (var server = miviVelServer.Program.Start(0, _folder, new VideoService("teacher", "http://127.0.0.1:1", "Custom"), "teacher:secret"))
            {
                var client = new miviVelClientManager("127.0.0.1:" + server.Port);
                // This signs in on the client directly, without the login manager.
                Assert.Equal(LoginStatus.Success, client.Login("teacher", "secret", LoginSource.UIManagement, "a"));
                // A single linked item of type Class, with id c1, goes with the AssignedClass
                // permission.
                var linked = new List<VideoLinkItemInfo> { new VideoLinkItemInfo { Id = "c1", Name = "Class 1", ItemType = VideoLinkItemType.Class } };
                var id = await client.UploadVideo("", "Thyroid", "", 30, "", "http://127.0.0.1:1/t.mp4", VideoImportance.Default,
                    VideoPermissions.AssignedClass, DateTime.Now, DateTime.Now, linked, new List<string>(), CurrencyType.RMB, 0);

                // The uploader still sees the class-only video in the unfiltered list, and its
                // Description carries the AssignedClass text.
                var video = Assert.Single(await client.GetVideoList("", 0, 20));
                Assert.Equal(id, video.Id);
                Assert.Equal("VisibleOnlyToTheSelectedClass", video.Description);
                client.Dispose();
            }
        }

        [Fact]
        public void SigningInAgainElsewhereTellsTheFirstClientItsConnectionWasReplaced()
        {
            using (var server = miviVelServer.Program.Start(0, _folder, new VideoService("teacher", "http://127.0.0.1:1", "Custom"), "teacher:secret"))
            {
                var first = new miviVelClientManager("127.0.0.1:" + server.Port);
                var second = new miviVelClientManager("127.0.0.1:" + server.Port);
                // The wait handle lets the test block until the replacement event arrives,
                // whichever thread raises it.
                var replaced = new ManualResetEventSlim();
                first.ConnectionReplaced += (s, e) => replaced.Set();
                Assert.Equal(LoginStatus.Success, first.Login("teacher", "secret", LoginSource.UIManagement, "a"));
                // The same account signs in from a second client with a different last argument,
                // and the server then notifies the first client.
                Assert.Equal(LoginStatus.Success, second.Login("teacher", "secret", LoginSource.UIManagement, "b"));

                // The wait is bounded at 5000 ms, so a missing notification fails the test instead
                // of hanging it.
                Assert.True(replaced.Wait(5000));
                // A source other than Relogin drops the replaced client's leaf.
                Assert.Null(first.Leaf);
                Assert.False(first.IsConnected);
                Assert.True(second.IsConnected);
                second.Dispose();
            }
        }

        [Fact]
        public void CustomUploadCancelledAfterOneChunkResumesAtTheServersOffset()
        {
            // The VOD server listens on a free port, stores uploaded files under the vod subfolder
            // and logs each request it receives.
            using (var vod = new VodServer(TestPorts.FreePort(), Path.Combine(_folder, "vod")))
            {
                var file = MakeFile("case.mp4", 1300000);
                // Recorder .txt files are written to the test folder, which is where the second
                // run looks for them.
                var client = new CustomCloudClient(vod.Url, new Credentials("key", "secret"), new ClientConfiguration(5000)) { Id = "t", UploadRecorderDic = _folder };
                var cancel = new CancellationTokenSource();
                // The first progress report cancels the token, so the first run stops after one
                // chunk and answers an empty PlayVideoUrl.
                client.ProcessChanged += (s, e) => cancel.Cancel();
                Assert.Equal(string.Empty, client.UploadVideo("u1", "Case", file, cancel.Token).PlayVideoUrl);

                string recordedVid = null;
                // The first handler still fires, but it cancels the old source, which the second
                // run no longer uses. The ?? keeps the vid from the first report only, and Single
                // requires exactly one recorder file.
                client.ProcessChanged += (s, e) => recordedVid = recordedVid ?? UploadRecorder.GetRecorderInfo(Directory.GetFiles(_folder, "*.txt").Single()).Vid;
                var done = client.UploadVideo("u2", "Case", file, CancellationToken.None);
                // The finished upload answers the vid its record carried, not a fresh one.
                Assert.Equal(recordedVid, done.Vid);
                Assert.StartsWith(vod.Url, done.PlayVideoUrl);
                // 1,300,000 bytes are three chunks of 512 KB: one before the cancel, two after.
                Assert.Equal(3, vod.Requests.Count(r => r.EndsWith("/UploadVideo")));
                // The server holds exactly one file, and it must equal the source byte for byte.
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Directory.GetFiles(Path.Combine(_folder, "vod")).Single()));
            }
        }

        [Fact]
        public void NeteaseUploadInterruptedAfterAFragmentResumesFromItsRecorder()
        {
            using (var vod = new VodServer(TestPorts.FreePort(), Path.Combine(_folder, "vod")))
            {
                // This client is given no URL, so its endpoint comes from this global setting.
                Config.VideoSettingInfo = new VideoSettingInfo("Netease", vod.Url, "key", "secret");
                var file = MakeFile("knee.mp4", 2500000);
                var client = new WYCloudClient(new Credentials("key", "secret"), new ClientConfiguration(30000)) { Id = "t", UploadRecorderDic = _folder };
                // An exception thrown from the progress handler escapes UploadVideo, as
                // Assert.Throws shows, ending the run after its first fragment report.
                EventHandler<UploadRecorderArgs> linkLost = (s, e) => throw new IOException("link lost");
                client.ProcessChanged += linkLost;
                Assert.Throws<IOException>(() => client.UploadVideo("u1", "Knee", file, CancellationToken.None));
                // The handler is removed so that the resumed run can finish.
                client.ProcessChanged -= linkLost;

                var done = client.UploadVideo("u2", "Knee", file, CancellationToken.None);
                // Three 1 MB fragments in all: one before the loss, two after it.
                Assert.Equal(3, vod.Requests.Count(r => r.StartsWith("POST /nos/")));
                var stored = Directory.GetFiles(Path.Combine(_folder, "vod", "vod-bucket")).Single();
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(stored));
                // The play URL is built from the server URL, the vod-bucket folder and the stored
                // file's name.
                Assert.Equal(vod.Url + "/vod-bucket/" + Path.GetFileName(stored), done.PlayVideoUrl);
                Assert.NotEmpty(done.Vid);
            }
        }

        [Fact]
        public async Task InterruptedTencentUploadIsResumedFromItsRecorderAtStart()
        {
            // This variable sets the folder that uploaded objects land in, and the test searches
            // it below.
            Environment.SetEnvironmentVariable("MIVIVEL_CLOUD_FOLDER", Path.Combine(_folder, "cos"));
            Config.VideoSettingInfo = new VideoSettingInfo("Tencent", "http://127.0.0.1:9", "id", "key");
            var manager = new VideoInfoManager();
            // Initialize runs first, and then the recorder folder is emptied so that Single below
            // finds only this test's record.
            manager.Initialize();
            Array.ForEach(Directory.GetFiles(Config.RecorderFileDic), File.Delete);
            var file = MakeFile("heart.mp4", 2500000);

            // The first run loses its link after the first of three 1 MB parts.
            var client = new TXCloudClient(new Credentials("id", "key"), new ClientConfiguration(30000)) { UploadRecorderDic = Config.RecorderFileDic };
            // The second progress report throws, so the first 1 MiB part (1,048,576 bytes) is
            // recorded before the failure.
            var reports = 0;
            client.ProcessChanged += (s, e) =>
            {
                if (++reports == 2)
                {
                    throw new IOException("link lost");
                }
            };
            Assert.Throws<IOException>(() => client.UploadVideo("u1", "Heart", file, CancellationToken.None));
            var record = Directory.GetFiles(Config.RecorderFileDic).Single();
            Assert.Equal(1024 * 1024, UploadRecorder.GetRecorderInfo(record).Offset);
            // The record's Context holds the serialized apply-upload response, and its session key
            // is kept to compare with the final VId.
            var session = JsonConvert.DeserializeObject<ApplyUploadResponse>(UploadRecorder.GetRecorderInfo(record).Context).VodSessionKey;

            var finished = new TaskCompletionSource<UploadRecorderArgs>();
            manager.UploadFinished += (s, e) => finished.TrySetResult(e);
            // GetUploadList is the call after which the leftover record is resumed and
            // UploadFinished fires.
            manager.GetUploadList();
            // WhenAny against a 20 s delay makes Assert.Same pass only if the upload finished
            // before the timeout.
            Assert.Same(finished.Task, await Task.WhenAny(finished.Task, Task.Delay(20000)));
            Assert.StartsWith("http://127.0.0.1:9/", finished.Task.Result.Url);
            Assert.EndsWith("/heart.mp4", finished.Task.Result.Url);
            // The video is registered under the file id the commit of the resumed session answers.
            Assert.Equal(session, finished.Task.Result.VId);
            var stored = Directory.GetFiles(Path.Combine(_folder, "cos"), "heart.mp4", SearchOption.AllDirectories).Single();
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(stored));
            // The record file is gone once the resumed upload succeeds.
            Assert.False(File.Exists(record));
        }

        [Fact]
        public void QrCodePngCarriesTheVideoLinksModules()
        {
            var link = "http://127.0.0.1/video.html?c=5f2b9a";
            var png = Path.Combine(_folder, "qr.png");
            QRCodeHelper.CreateQR(10, link, QRCodeHelper.GetLogoBitmap(), png);
            // The matrix is rebuilt independently at ECC level Q, so the PNG must hold exactly
            // these modules.
            var matrix = new QRCodeGenerator().CreateQrCode(link, QRCodeGenerator.ECCLevel.Q).ModuleMatrix;
            using (var image = new Bitmap(png))
            {
                var n = matrix.Count;
                // The image width is treated as n equal modules. With 10 pixels per module, for
                // example, module 3 is sampled at pixel 35, its centre.
                var size = image.Width / (double)n;
                for (var y = 0; y < n; y++)
                {
                    for (var x = 0; x < n; x++)
                    {
                        // The logo covers the middle of the code.
                        if (Math.Abs(x - n / 2) < n * 0.35 && Math.Abs(y - n / 2) < n * 0.35)
                        {
                            continue;
                        }
                        // A sampled pixel with brightness under 0.5 counts as a dark module.
                        var dark = image.GetPixel((int)((x + 0.5) * size), (int)((y + 0.5) * size)).GetBrightness() < 0.5;
                        Assert.True(matrix[y][x] == dark, $"module {x},{y}");
                    }
                }
            }
        }

        [Fact]
        public void BatchQrZipHoldsOneCodePerVideo()
        {
            var codes = Path.Combine(_folder, "codes");
            Directory.CreateDirectory(codes);
            foreach (var id in new[] { "a1", "b2", "c3" })
            {
                QRCodeHelper.CreateQR(10, "http://127.0.0.1/video.html?c=" + id, QRCodeHelper.GetLogoBitmap(), Path.Combine(codes, id + ".png"));
            }
            var zip = Path.Combine(_folder, "codes.zip");
            // The whole codes folder is zipped into one archive.
            ZipHelper.Zips(codes, zip);
            using (var archive = ZipArchive.Open(zip))
            {
                // Entry keys are sorted before comparing, because the archive's order is not
                // checked.
                Assert.Equal(new[] { "a1.png", "b2.png", "c3.png" }, archive.Entries.Select(e => e.Key).OrderBy(k => k));
            }
        }

        [Fact]
        public void StatisticsSheetHasTheHeaderAndOneRowPerViewer()
        {
            var builder = new ExcelBuilder();
            var rows = new List<IExcelRow>();
            var header = new ExcelRow();
            header.Add(new StringCell("OrderNumber"));
            header.Add(new StringCell("Account"));
            rows.Add(header);
            // The sheet's second column takes viewer.Name, which reads back as "bob", the third
            // constructor argument.
            var viewers = new[] { new BrowsedUserModel(1, "1", "ann", "", "Ann", "", "", 5), new BrowsedUserModel(2, "2", "bob", "", "Bob", "", "", 7) };
            foreach (var viewer in viewers)
            {
                var row = new ExcelRow();
                row.Add(new DoubleCell(viewer.Index));
                row.Add(new StringCell(viewer.Name));
                rows.Add(row);
            }
            // The list passed here has one entry per column.
            builder.CreateSheet(rows, "Sheet1", new List<double?> { null, null });
            var path = Path.Combine(_folder, "viewers.xls");
            builder.Save(path);
            using (var stream = File.OpenRead(path))
            {
                var sheet = new HSSFWorkbook(stream).GetSheet("Sheet1");
                // LastRowNum is zero-based, so 2 means the header plus two viewer rows.
                Assert.Equal(2, sheet.LastRowNum);
                // Row 2 is bob's, with the Index 2 passed to his model.
                Assert.Equal(2, sheet.GetRow(2).GetCell(0).NumericCellValue);
                Assert.Equal("bob", sheet.GetRow(2).GetCell(1).StringCellValue);
            }
        }

        private string MakeFile(string name, int length)
        {
            var bytes = new byte[length];
            // Seeding with the length gives the same bytes on every run for a given size.
            new Random(length).NextBytes(bytes);
            var path = Path.Combine(_folder, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }
    }
}
