using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client
{
    /// <summary>
    /// Pushed by the server when another session signed in with this account.
    /// </summary>
    public class ConnectionReplacedNotification : Message
    {
        /// <summary>The account that was taken over.</summary>
        public string AccountId { get; set; }

        /// <summary>
        /// The message as a ConnectionReplacedNotification, or null when it is another message.
        /// </summary>
        public static ConnectionReplacedNotification Convert(Message message)
        {
            return message as ConnectionReplacedNotification;
        }
    }
}
