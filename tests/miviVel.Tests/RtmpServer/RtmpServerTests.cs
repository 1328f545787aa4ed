/*
 * Starts the RTMP server through its program entry point on a background thread and runs the RTMP
 * handshake by hand over TCP. The client sends C0, version 3, and a 1536-byte C1, then reads S0,
 * S1 and S2. It checks that S2 echoes C1 and sends S1 back as C2. The port is set in Config before
 * start, and two Config flags are checked after.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace miviVel.Tests.RtmpServer
{
    public class RtmpServerTests
    {
        [Fact]
        public void ProgramStartsServerThatCompletesTheHandshake()
        {
            var port = TestPorts.FreePort();
            // Set before the entry point runs so the server listens on the free port.
            DotnetRtmpServer.Net.Config.RtmpPort = port;

            var main = typeof(RtmpServerNet.Program).Assembly.EntryPoint;
            // A background thread does not keep the test process alive for whatever the entry
            // point leaves running.
            new Thread(() => main.Invoke(null, new object[] { new string[0] })) { IsBackground = true }.Start();

            using (var client = Connect(port))
            {
                var stream = client.GetStream();
                // 1536 bytes is the size of the C1, S1 and S2 handshake blocks; seed 7 makes the
                // bytes repeatable.
                var c1 = new byte[1536];
                new Random(7).NextBytes(c1);
                stream.WriteByte(3);
                stream.Write(c1, 0, c1.Length);

                // S0 + S1 + S2 = 1 + 1536 + 1536 = 3073 bytes.
                var answer = new byte[1 + 1536 + 1536];
                var read = 0;
                // Read may return fewer bytes than asked, so it loops until all arrive; 0 means
                // the server closed the socket.
                while (read < answer.Length)
                {
                    var n = stream.Read(answer, read, answer.Length - read);
                    Assert.True(n > 0, "server closed during handshake");
                    read += n;
                }

                Assert.Equal(3, answer[0]);
                // S2 echoes C1's time and random bytes.
                Assert.Equal(c1[0], answer[1 + 1536]);
                // Bytes 4 to 7 of S2 hold the server's own time, so only bytes 8 onward, 1536 - 8
                // = 1528 of them, are compared with C1.
                Assert.Equal(new ArraySegment<byte>(c1, 8, 1528), new ArraySegment<byte>(answer, 1 + 1536 + 8, 1528));
                // Offset 1 skips S0, so S1 goes back as C2 and ends the handshake.
                stream.Write(answer, 1, 1536);
                Assert.True(client.Connected);
            }

            // Starting through the program leaves low power mode on and the HLS extension off.
            Assert.True(DotnetRtmpServer.Net.Config.EnableLowPowerMode);
            Assert.False(DotnetRtmpServer.Net.Config.EnableHlsExtension);
        }

        private static TcpClient Connect(int port)
        {
            for (var i = 0; ; i++)
            {
                try
                {
                    // ReceiveTimeout of 5000 ms makes a stalled handshake read throw instead of
                    // hanging.
                    return new TcpClient("127.0.0.1", port) { ReceiveTimeout = 5000 };
                }
                catch (SocketException) when (i < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
