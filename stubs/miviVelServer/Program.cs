// Stand-in for the product's server, which is not in the repository. It speaks the Leaf wire
// format (Common's ServerLeaf) on a loopback port and serves each service's messages; the upgrade
// service does its real work on a release folder. Services add their handlers in Start.
using System;
using System.IO;
using System.Threading;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.miviVel.Protocol.Initializers;

namespace miviVelServer
{
    /// <summary>
    /// Runs the server stand-in: <c>miviVelServer &lt;port&gt; &lt;release folder&gt;</c>.
    /// </summary>
    public static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out var port) || !Directory.Exists(args[1]))
            {
                Console.WriteLine("usage: miviVelServer <port> <release folder>");
                return 1;
            }
            using (var server = Start(port, args[1]))
            {
                Console.WriteLine($"miviVelServer listening on 127.0.0.1:{server.Port}, release folder {Path.GetFullPath(args[1])}");
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }

        /// <summary>
        /// Starts listening on 127.0.0.1:<paramref name="port"/> (0 picks a free port) with every
        /// service's handlers registered.
        /// </summary>
        public static ServerLeaf Start(int port, string releaseFolder)
        {
            UpgradeTagsInitializer.Initialize();
            var server = new ServerLeaf(port);
            server.Start();
            UpgradeService.Register(server, releaseFolder);
            return server;
        }
    }
}
