using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.IUS.Common.Network.Leaf
{
    /// <summary>
    /// The server end of a leaf: accepts connections on a loopback port and answers each request
    /// with what the handler registered for its type returns, under the request's token. A handler
    /// that takes the connection may keep it and push notifications on it later
    /// (<see cref="LeafConnection.Write"/> with token id 0).
    /// </summary>
    public class ServerLeaf : IDisposable
    {
        private readonly ConcurrentDictionary<Type, Func<Message, LeafConnection, Message>> _handlers =
            new ConcurrentDictionary<Type, Func<Message, LeafConnection, Message>>();
        private readonly ConcurrentDictionary<LeafConnection, bool> _connections =
            new ConcurrentDictionary<LeafConnection, bool>();
        private readonly TcpListener _listener;

        /// <summary>
        /// Listens on 127.0.0.1:<paramref name="port"/> once started (0 picks a free port).
        /// </summary>
        public ServerLeaf(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>
        /// The port listened on (known after <see cref="Start"/>).
        /// </summary>
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>
        /// Answers requests of type <typeparamref name="TRequest"/> with what
        /// <paramref name="handler"/> returns; a null answer sends nothing.
        /// </summary>
        public void Handle<TRequest>(Func<TRequest, Message> handler) where TRequest : Message
        {
            Handle<TRequest>((request, connection) => handler(request));
        }

        /// <summary>
        /// Answers requests of type <typeparamref name="TRequest"/> as the one-argument form does,
        /// handing <paramref name="handler"/> the connection the request came on too.
        /// </summary>
        public void Handle<TRequest>(Func<TRequest, LeafConnection, Message> handler) where TRequest : Message
        {
            _handlers[typeof(TRequest)] = (request, connection) => handler((TRequest)request, connection);
        }

        /// <summary>
        /// Starts accepting connections.
        /// </summary>
        public void Start()
        {
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "Leaf server" }.Start();
        }

        /// <summary>
        /// Stops listening and closes every connection.
        /// </summary>
        public void Dispose()
        {
            _listener.Stop();
            foreach (var connection in _connections.Keys)
            {
                connection.Close();
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    var connection = new LeafConnection(client, OnReceived, c => _connections.TryRemove(c, out _));
                    _connections[connection] = true;
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
            }
        }

        private void OnReceived(LeafConnection connection, int tokenId, Message request)
        {
            if (request == null)
            {
                Logger.WriteLineWarn("Leaf server got a message with an unregistered tag");
                return;
            }
            if (!_handlers.TryGetValue(request.GetType(), out var handler))
            {
                Logger.WriteLineWarn("Leaf server has no handler for {0}", request.Tag);
                return;
            }
            var answer = handler(request, connection);
            if (answer != null)
            {
                connection.Write(tokenId, answer);
            }
        }
    }
}
