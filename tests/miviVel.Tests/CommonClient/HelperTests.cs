/*
 * Tests three client helpers. CheckServerExit gives true only while something accepts on the given
 * loopback port, and false for a free port or an address without a port. GetConnectServerSpeed is
 * run against a local VodServer: it should send one Connect.json request per count and time them,
 * and give -1 when nothing listens. GetUnixTimeStamp is checked against seconds since 1970 UTC
 * computed here.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Alsaren.miviVel.Common.Client.Helpers;
using Xunit;

namespace miviVel.Tests.CommonClient
{
    public class HelperTests
    {
        [Fact]
        public void CheckServerExitConnectsOnlyToAListeningPort()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint
            // below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                Assert.True(CheckServerHelper.CheckServerExit("127.0.0.1:" + port));
            }
            finally
            {
                listener.Stop();
            }
            Assert.False(CheckServerHelper.CheckServerExit("127.0.0.1:" + TestPorts.FreePort()));
            // An address without a port is expected to give false rather than throw.
            Assert.False(CheckServerHelper.CheckServerExit("127.0.0.1"));
        }

        [Fact]
        public void ConnectServerSpeedTimesTheConnectPageAndFailsOnAClosedPort()
        {
            var port = TestPorts.FreePort();
            var folder = Path.Combine(Path.GetTempPath(), "012-connect-" + port);
            using (var server = new VodHttpServer.VodServer(port, folder))
            {
                // A count of 2 must give two GETs of the connect page, as counted on the next
                // line.
                Assert.InRange(ConnectServerHomePageHelpler.GetConnectServerSpeed("127.0.0.1:" + port, 2), 0, 3000);
                Assert.Equal(2, server.Requests.Count(r => r == "GET /HomePage/API/Connect.json"));
            }
            // A non-recursive delete throws if the folder is not empty, so this also requires the
            // server to have left no files there.
            Directory.Delete(folder);
            Assert.Equal(-1, ConnectServerHomePageHelpler.GetConnectServerSpeed("127.0.0.1:" + TestPorts.FreePort(), 1));
        }

        [Fact]
        public void UnixTimeStampCountsSecondsSince1970Utc()
        {
            var expected = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            // The ±1 window covers a seconds boundary passing between the two reads, since both
            // are truncated to whole seconds.
            Assert.InRange(DateTimeHelper.GetUnixTimeStamp(), expected - 1, expected + 1);
        }
    }
}
