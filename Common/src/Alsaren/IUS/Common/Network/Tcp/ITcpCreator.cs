using System.Net.Sockets;

namespace Alsaren.IUS.Common.Network.Tcp
{
    /// <summary>
    /// Opens the TCP connection a leaf talks over.
    /// </summary>
    public interface ITcpCreator
    {
        /// <summary>
        /// Returns a connected client; throws when the server can't be reached.
        /// </summary>
        TcpClient Create();
    }
}
