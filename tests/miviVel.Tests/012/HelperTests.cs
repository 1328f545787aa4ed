using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Alsaren.miviVel.Common.Client.Helpers;
using Xunit;

namespace miviVel.Tests._012
{
    public class HelperTests
    {
        [Fact]
        public void CheckServerExitConnectsOnlyToAListeningPort()
        {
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
            Assert.False(CheckServerHelper.CheckServerExit("127.0.0.1"));
        }

        [Fact]
        public void ConnectServerSpeedTimesTheConnectPageAndFailsOnAClosedPort()
        {
            var port = TestPorts.FreePort();
            var http = new HttpListener();
            http.Prefixes.Add($"http://127.0.0.1:{port}/");
            http.Start();
            var served = 0;
            var thread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = http.GetContext();
                        var found = context.Request.Url.AbsolutePath == "/HomePage/API/Connect.json";
                        context.Response.StatusCode = found ? 200 : 404;
                        var body = Encoding.UTF8.GetBytes(found ? "{\"ok\":true}" : "");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                        Interlocked.Increment(ref served);
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true };
            thread.Start();
            try
            {
                var speed = ConnectServerHomePageHelpler.GetConnectServerSpeed("127.0.0.1:" + port, 2);
                Assert.InRange(speed, 0, 3000);
                Assert.Equal(2, served);
            }
            finally
            {
                http.Stop();
            }
            Assert.Equal(-1, ConnectServerHomePageHelpler.GetConnectServerSpeed("127.0.0.1:" + TestPorts.FreePort(), 1));
        }

        [Fact]
        public void UnixTimeStampCountsSecondsSince1970Utc()
        {
            var expected = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            Assert.InRange(DateTimeHelper.GetUnixTimeStamp(), expected - 1, expected + 1);
        }
    }
}
