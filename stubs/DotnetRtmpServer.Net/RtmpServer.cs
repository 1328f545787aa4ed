// Stand-in for the DotnetRtmpServer.Net library (not served by any registry): it listens on
// loopback at Config.RtmpPort and answers the RTMP handshake (C0+C1 -> S0+S1+S2, then reads C2),
// so a client can connect. It serves no streams.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DotnetRtmpServer.Net
{
    /// <summary>
    /// An RTMP listener that completes the handshake of each client that connects.
    /// </summary>
    public class RtmpServer
    {
        private const int HandshakeSize = 1536;
        private TcpListener _listener;

        /// <summary>
        /// The port the server listens on once started.
        /// </summary>
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>
        /// Starts listening and returns; clients are served on background threads.
        /// </summary>
        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, Config.RtmpPort);
            _listener.Start();
            Console.WriteLine($"RTMP server listening on 127.0.0.1:{Port}");
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var c0c1 = ReadExactly(stream, 1 + HandshakeSize);
                    if (c0c1[0] != 3)
                    {
                        return;
                    }

                    var s1 = new byte[HandshakeSize];
                    var time = BitConverter.GetBytes((uint)Environment.TickCount);
                    Array.Reverse(time);
                    Array.Copy(time, s1, 4);
                    var random = new byte[HandshakeSize - 8];
                    new Random().NextBytes(random);
                    Array.Copy(random, 0, s1, 8, random.Length);

                    // S2 echoes C1: its time, a second time stamp and its random bytes.
                    var s2 = new byte[HandshakeSize];
                    Array.Copy(c0c1, 1, s2, 0, HandshakeSize);
                    Array.Copy(time, 0, s2, 4, 4);

                    stream.WriteByte(3);
                    stream.Write(s1, 0, s1.Length);
                    stream.Write(s2, 0, s2.Length);
                    stream.Flush();

                    ReadExactly(stream, HandshakeSize);
                    // Handshake done: read and drop what the client sends until it leaves.
                    var buffer = new byte[4096];
                    while (stream.Read(buffer, 0, buffer.Length) > 0)
                    {
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var data = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = stream.Read(data, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("The client closed the connection during the handshake.");
                }

                read += n;
            }

            return data;
        }
    }
}
