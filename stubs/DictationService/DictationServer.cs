// Stand-in for the cloud dictation service (outside, cannot be reached from here): a small
// WebSocket server (RFC 6455 handshake and unfragmented text frames) on loopback. Like the service,
// it refuses the handshake with 401 unless the authorization, host and date query values carry a
// valid HMAC-SHA256 signature; then it answers each audio frame (see DictationSession).
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace DictationService
{
    /// <summary>
    /// The dictation service stand-in, listening on 127.0.0.1.
    /// </summary>
    public class DictationServer : IDisposable
    {
        /// <summary>
        /// The path the service answers on.
        /// </summary>
        public const string Path = "/v2/iat";

        private readonly string _apiKey;
        private readonly string _apiSecret;
        private TcpListener _listener;

        /// <summary>
        /// A service that accepts requests signed with this key and secret.
        /// </summary>
        public DictationServer(string apiKey, string apiSecret)
        {
            _apiKey = apiKey;
            _apiSecret = apiSecret;
        }

        /// <summary>
        /// The port listened on once started.
        /// </summary>
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>
        /// The address to sign and connect to.
        /// </summary>
        public string Url => "ws://127.0.0.1:" + Port + Path;

        /// <summary>
        /// Starts listening on the given loopback port (0: a free one); each client is served on
        /// its own background thread.
        /// </summary>
        public void Start(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = _listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Dispose()
        {
            _listener?.Stop();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var head = ReadHead(stream).Split(new[] { "\r\n" }, StringSplitOptions.None);
                    var target = new Uri("http://localhost" + head[0].Split(' ')[1]);
                    var query = new NameValueCollection();
                    foreach (var pair in target.Query.TrimStart('?').Split('&'))
                    {
                        var parts = pair.Split(new[] { '=' }, 2);
                        query[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
                    }
                    if (!IsSigned(query, target.AbsolutePath))
                    {
                        var body = "{\"message\":\"HMAC signature cannot be verified\"}";
                        Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 401 Unauthorized\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body));
                        Thread.Sleep(200);
                        return;
                    }
                    // The upgrade is granted on the signature alone: the Upgrade and
                    // Sec-WebSocket-Version headers go unchecked, though RFC 6455 has a server
                    // check them before it accepts.
                    var key = Array.Find(head, h => h.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase)).Substring(18).Trim();
                    string accept;
                    using (var sha1 = SHA1.Create())
                    {
                        accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                    }
                    Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n"));
                    var session = new DictationSession();
                    while (true)
                    {
                        // The FIN bit is not read, so each frame is taken as a whole message;
                        // continuation, ping and pong frames get no reply, whereas RFC 6455 has an
                        // endpoint answer a ping with a pong.
                        var opcode = ReadFrame(stream, out var payload);
                        // A close frame ends the connection at once, with no close frame sent back
                        // as RFC 6455 asks.
                        if (opcode == 8)
                        {
                            return;
                        }
                        if (opcode == 1)
                        {
                            WriteText(stream, session.Answer(Encoding.UTF8.GetString(payload)));
                        }
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        /// <summary>
        /// True when the query's authorization names this key and signs "host: h\ndate: d\nGET path
        /// HTTP/1.1" (h and d from the query) with this secret.
        /// </summary>
        internal bool IsSigned(NameValueCollection query, string path)
        {
            string host = query["host"], date = query["date"], authorization = query["authorization"];
            if (host == null || date == null || authorization == null)
            {
                return false;
            }
            string text;
            try
            {
                text = Encoding.UTF8.GetString(Convert.FromBase64String(authorization));
            }
            catch (FormatException)
            {
                return false;
            }
            var fields = new NameValueCollection();
            foreach (Match field in Regex.Matches(text, "([\\w ]+)=\"([^\"]*)\""))
            {
                fields[field.Groups[1].Value.Trim()] = field.Groups[2].Value;
            }
            string signature;
            using (var mac = new HMACSHA256(Encoding.UTF8.GetBytes(_apiSecret)))
            {
                var signed = "host: " + host + "\ndate: " + date + "\nGET " + path + " HTTP/1.1";
                signature = Convert.ToBase64String(mac.ComputeHash(Encoding.UTF8.GetBytes(signed)));
            }
            return fields["hmac api_key"] == _apiKey && fields["algorithm"] == "hmac-sha256"
                && fields["headers"] == "host date request-line" && fields["signature"] == signature;
        }

        private static string ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                head.Append((char)ReadExactly(stream, 1)[0]);
            }
            return head.ToString();
        }

        private static int ReadFrame(Stream stream, out byte[] payload)
        {
            var start = ReadExactly(stream, 2);
            long length = start[1] & 0x7f;
            if (length >= 126)
            {
                var extended = ReadExactly(stream, length == 126 ? 2 : 8);
                length = 0;
                foreach (var b in extended)
                {
                    length = (length << 8) | b;
                }
            }
            var mask = (start[1] & 0x80) != 0 ? ReadExactly(stream, 4) : null;
            payload = ReadExactly(stream, (int)length);
            for (var i = 0; mask != null && i < payload.Length; i++)
            {
                payload[i] ^= mask[i % 4];
            }
            return start[0] & 0x0f;
        }

        private static void WriteText(Stream stream, string text)
        {
            var payload = Encoding.UTF8.GetBytes(text);
            var frame = new MemoryStream();
            frame.WriteByte(0x81);
            if (payload.Length < 126)
            {
                frame.WriteByte((byte)payload.Length);
            }
            else
            {
                frame.WriteByte(126);
                frame.WriteByte((byte)(payload.Length >> 8));
                frame.WriteByte((byte)payload.Length);
            }
            frame.Write(payload, 0, payload.Length);
            Write(stream, frame.ToArray());
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new IOException("connection closed");
                }
                read += n;
            }
            return buffer;
        }
    }
}
