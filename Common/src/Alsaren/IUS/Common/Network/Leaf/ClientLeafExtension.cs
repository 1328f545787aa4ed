using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.IUS.Common.Network.Leaf
{
    /// <summary>
    /// Request helpers over <see cref="ClientLeaf"/> that take a fresh token for each request.
    /// </summary>
    public static class ClientLeafExtension
    {
        /// <summary>
        /// Sends the message under a new token and returns the answer; throws
        /// <see cref="Alsaren.IUS.Common.Client.Exceptions.SendException"/> as <see cref="ClientLeaf.Send"/> does.
        /// </summary>
        public static Message Send(this ClientLeaf leaf, Message message, int timeout = 10000)
        {
            return leaf.Send(leaf.ApplyToken(), message, timeout);
        }

        /// <summary>
        /// <see cref="Send(ClientLeaf, Message, int)"/> on a pool thread.
        /// </summary>
        public static Task<Message> SendAsync(this ClientLeaf leaf, Message message, int timeout = 10000)
        {
            return Task.Run(() => Send(leaf, message, timeout));
        }

        /// <summary>
        /// True when the server sends an echo back within 5 seconds.
        /// </summary>
        public static bool Echo(this ClientLeaf leaf)
        {
            try
            {
                return Send(leaf, new EchoMessage(), 5000) is EchoMessage;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
