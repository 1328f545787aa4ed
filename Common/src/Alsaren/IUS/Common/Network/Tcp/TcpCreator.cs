/*
 * Each Create call parses the host:port address and opens a fresh TCP connection with Nagle's
 * delay off, waiting at most five seconds; on any failure the half-made client is closed before
 * the exception leaves.
 */
using System;
using System.Net.Sockets;

namespace Alsaren.IUS.Common.Network.Tcp
{
    /// <summary>
    /// Connects to a server given as <c>host:port</c>.
    /// </summary>
    public class TcpCreator : ITcpCreator
    {
        private const int ConnectTimeout = 5000;

        /// <summary>
        /// Takes the server address as <c>host:port</c>.
        /// </summary>
        public TcpCreator(string url)
        {
            Url = url;
        }

        /// <summary>
        /// The address given.
        /// </summary>
        public string Url { get; }

        /// <inheritdoc />
        public TcpClient Create()
        {
            // The last colon splits host from port, so "localhost:8080" gives split 9, host
            // "localhost" and port 8080; a null address is read as empty, gives -1 and fails the
            // check.
            var split = (Url ?? string.Empty).LastIndexOf(':');
            if (split <= 0 || !int.TryParse(Url.Substring(split + 1), out var port))
            {
                throw new FormatException("Server address is not host:port: " + Url);
            }
            var client = new TcpClient { NoDelay = true };
            try
            {
                if (!client.ConnectAsync(Url.Substring(0, split), port).Wait(ConnectTimeout))
                {
                    // This exception is not an AggregateException, so the catch-all below closes
                    // the client and rethrows it.
                    throw new TimeoutException("Connecting to " + Url + " timed out");
                }
                return client;
            }
            catch (AggregateException ex)
            {
                client.Close();
                // Wait wraps connect errors in an AggregateException; its inner exception, such as
                // a SocketException, is thrown instead.
                throw ex.InnerException ?? ex;
            }
            catch
            {
                client.Close();
                throw;
            }
        }
    }
}
