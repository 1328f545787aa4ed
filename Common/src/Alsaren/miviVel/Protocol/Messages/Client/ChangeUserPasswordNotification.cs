using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client
{
    /// <summary>
    /// Pushed by the server when the account's password was changed.
    /// </summary>
    public class ChangeUserPasswordNotification : Message
    {
        /// <summary>The account whose password changed.</summary>
        public string AccountId { get; set; }

        /// <summary>
        /// The message as a ChangeUserPasswordNotification, or null when it is another message.
        /// </summary>
        public static ChangeUserPasswordNotification Convert(Message message)
        {
            return message as ChangeUserPasswordNotification;
        }
    }
}
