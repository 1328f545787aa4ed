using System;
using System.Net.Sockets;
using System.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.IUS.Common.Network.Leaf
{
    /// <summary>
    /// One TCP connection speaking the <see cref="MessageCodec"/> frames, for both the client and
    /// the server side: writes are serialized, and a background thread reads frames until the
    /// connection ends.
    /// </summary>
    public class LeafConnection
    {
        private readonly object _writeLock = new object();
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly Action<LeafConnection, int, Message> _received;
        private int _closed;

        /// <summary>
        /// Wraps a connected client; <paramref name="received"/> gets each frame read (the message
        /// is null for an unregistered tag), <paramref name="closed"/> runs once when it ends.
        /// </summary>
        public LeafConnection(TcpClient client, Action<LeafConnection, int, Message> received, Action<LeafConnection> closed)
        {
            _client = client;
            _stream = client.GetStream();
            _received = received;
            Closed = closed;
            new Thread(ReadLoop) { IsBackground = true, Name = "Leaf reader" }.Start();
        }

        private Action<LeafConnection> Closed { get; }

        /// <summary>
        /// True until the connection ends or is closed.
        /// </summary>
        public bool IsOpen => _closed == 0;

        /// <summary>
        /// Writes one message under the given token id.
        /// </summary>
        public void Write(int tokenId, Message message)
        {
            var frame = MessageCodec.Encode(tokenId, message);
            lock (_writeLock)
            {
                _stream.Write(frame, 0, frame.Length);
            }
        }

        /// <summary>
        /// Ends the connection.
        /// </summary>
        public void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) == 0)
            {
                _client.Close();
                Closed?.Invoke(this);
            }
        }

        private void ReadLoop()
        {
            try
            {
                while (IsOpen && MessageCodec.TryRead(_stream, out var tokenId, out var message))
                {
                    try
                    {
                        _received(this, tokenId, message);
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Leaf message handling failed: {0}", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                if (IsOpen)
                {
                    Logger.WriteLineWarn("Leaf connection ended: {0}", ex.Message);
                }
            }
            Close();
        }
    }
}
