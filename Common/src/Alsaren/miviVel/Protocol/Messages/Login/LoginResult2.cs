using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Login
{
    /// <summary>
    /// The answer to a login.
    /// </summary>
    public class LoginResult2 : Message
    {
        /// <summary>The outcome.</summary>
        public LoginStatus Status { get; set; }

        /// <summary>The account's id.</summary>
        public string AccountId { get; set; }

        /// <summary>The session opened.</summary>
        public string AccountSessionId { get; set; }

        /// <summary>
        /// The message as a LoginResult2, or null when it is another message.
        /// </summary>
        public static LoginResult2 Convert(Message message)
        {
            return message as LoginResult2;
        }
    }
}
