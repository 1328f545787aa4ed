using Alsaren.IUS.Common;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.Exceptions;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.IUS.Common.Network.Leaf
{
    /// <summary>
    /// The client end of a leaf: connects when built, sends requests and waits for the answer
    /// carrying the same token, and raises <see cref="MessageArrived"/> for what the server sends
    /// on its own.
    /// </summary>
    public class ClientLeaf
    {
        private readonly LeafIdContext _idContext;
        private readonly ConcurrentDictionary<int, TaskCompletionSource<Message>> _pending =
            new ConcurrentDictionary<int, TaskCompletionSource<Message>>();
        private readonly LeafConnection _connection;

        /// <summary>
        /// Connects at once through <paramref name="tcpCreator"/>; when that fails the leaf is
        /// built offline.
        /// </summary>
        public ClientLeaf(LeafIdContext idContext, LeafMode mode, ITcpCreator tcpCreator)
        {
            _idContext = idContext;
            Mode = mode;
            try
            {
                _connection = new LeafConnection(tcpCreator.Create(), OnReceived, OnClosed);
            }
            catch (Exception ex)
            {
                Logger.WriteLineWarn("Leaf could not connect: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Connects as the three-argument constructor does, with <paramref name="messageArrived"/>
        /// (when given) already handling <see cref="MessageArrived"/>.
        /// </summary>
        public ClientLeaf(LeafIdContext idContext, LeafMode mode, ITcpCreator tcpCreator, EventHandler<Message> messageArrived)
            : this(idContext, mode, tcpCreator)
        {
            if (messageArrived != null)
            {
                MessageArrived += messageArrived;
            }
        }

        /// <summary>
        /// The leaf's own id.
        /// </summary>
        public FasterUId Id { get; } = FasterUId.NewId();

        /// <summary>
        /// Raised for each message the server sends that answers no request.
        /// </summary>
        public event EventHandler<Message> MessageArrived;

        /// <summary>
        /// Raised when the connection goes offline.
        /// </summary>
        public event EventHandler OnlineChanged;

        /// <summary>
        /// The mode the leaf was built with.
        /// </summary>
        public LeafMode Mode { get; }

        /// <summary>
        /// True while connected.
        /// </summary>
        public bool Online => _connection != null && _connection.IsOpen;

        /// <summary>
        /// True once closed, or when it never connected.
        /// </summary>
        public bool IsClosed => !Online;

        /// <summary>
        /// A new token to send one request under.
        /// </summary>
        public TransferToken ApplyToken()
        {
            return new TransferToken(_idContext.NextId());
        }

        /// <summary>
        /// Sends <paramref name="message"/> and returns the server's answer.
        /// Throws <see cref="SendException"/> when offline, when writing fails, when the
        /// connection ends first or when no answer comes within <paramref name="timeout"/> ms.
        /// </summary>
        public Message Send(TransferToken token, Message message, int timeout)
        {
            if (!Online)
            {
                throw new SendException("Leaf is offline", new InvalidOperationException("Not connected"));
            }
            var waiter = new TaskCompletionSource<Message>();
            _pending[token.Id] = waiter;
            try
            {
                _connection.Write(token.Id, message);
                if (!waiter.Task.Wait(timeout))
                {
                    throw new SendException("No answer to " + message.Tag, new TimeoutException("Timed out after " + timeout + " ms"));
                }
                return waiter.Task.Result;
            }
            catch (AggregateException ex)
            {
                throw new SendException("Send of " + message.Tag + " failed", ex.InnerException);
            }
            catch (Exception ex) when (!(ex is SendException))
            {
                throw new SendException("Send of " + message.Tag + " failed", ex);
            }
            finally
            {
                _pending.TryRemove(token.Id, out _);
            }
        }

        /// <summary>
        /// Ends the connection.
        /// </summary>
        public void Close()
        {
            _connection?.Close();
        }

        private void OnReceived(LeafConnection connection, int tokenId, Message message)
        {
            if (tokenId != 0 && _pending.TryRemove(tokenId, out var waiter))
            {
                waiter.TrySetResult(message);
            }
            else if (message != null)
            {
                MessageArrived?.Invoke(this, message);
            }
        }

        private void OnClosed(LeafConnection connection)
        {
            foreach (var waiter in _pending.Values)
            {
                waiter.TrySetException(new System.IO.IOException("Connection closed"));
            }
            OnlineChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
