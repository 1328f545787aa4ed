// Stand-in for the product's server, which is not in the repository. It speaks the Leaf wire
// format (Common's ServerLeaf) on a loopback port and serves each service's messages; the upgrade
// service does its real work on a release folder. Services add their handlers in Start.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.miviVel.Protocol.Initializers;
using Alsaren.miviVel.Protocol.Messages.Login;

namespace miviVelServer
{
    /// <summary>
    /// Runs the server stand-in: <c>miviVelServer &lt;port&gt; &lt;release folder&gt; [account password
    /// [storage url [upload provider]]]</c>; with an account it also serves the video management
    /// messages (storage url default http://127.0.0.1:8090, the VodHttpServer stand-in's; upload
    /// provider Custom, Netease or Tencent, default Custom). The account is also the sign-in
    /// service's; the after-sales service always runs.
    /// </summary>
    public static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out var port) || !Directory.Exists(args[1]))
            {
                Console.WriteLine("usage: miviVelServer <port> <release folder> [account password [storage url [upload provider]]]");
                return 1;
            }
            var videoService = args.Length < 4 ? null : new VideoService(args[2],
                args.Length > 4 ? args[4] : "http://127.0.0.1:8090", args.Length > 5 ? args[5] : "Custom");
            using (var server = Start(port, args[1], videoService, args.Length < 4 ? new string[0] : new[] { args[2] + ":" + args[3] }))
            {
                Console.WriteLine($"miviVelServer listening on 127.0.0.1:{server.Port}, release folder {Path.GetFullPath(args[1])}");
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }

        /// <summary>
        /// Starts listening on 127.0.0.1:<paramref name="port"/> (0 picks a free port) with every
        /// service's handlers registered (the video management ones when a video service is given; it
        /// learns of the sign-in service's sign-ins). <paramref name="accounts"/> are the sign-in
        /// service's "name:password" pairs.
        /// </summary>
        public static ServerLeaf Start(int port, string releaseFolder, VideoService videoService = null, params string[] accounts)
        {
            UpgradeTagsInitializer.Initialize();
            ClientTagsInitializer.Initialize();
            var server = new ServerLeaf(port);
            server.Start();
            UpgradeService.Register(server, releaseFolder);
            AccountService.Register(server, accounts, videoService == null ? null : new Action<string, LoginResult2>(videoService.SignedIn));
            AfterSalesService.Register(server);
            TerminalService.Register(server);
            ReportService.Register(server);
            RemoteDiagnosisService.Register(server);
            ExamService.Register(server);
            videoService?.Register(server);
            var accountNames = accounts.Select(a => a.Split(':')[0]).ToList();
            CommunityService.Register(server, accountNames);
            TrainingService.Register(server, accountNames);
            return server;
        }
    }
}
