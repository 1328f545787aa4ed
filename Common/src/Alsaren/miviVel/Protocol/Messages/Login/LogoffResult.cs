using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Login
{
    /// <summary>
    /// The answer to a logoff.
    /// </summary>
    public class LogoffResult : Message
    {
        /// <summary>The outcome.</summary>
        public LogoffStatus Status { get; set; }

        /// <summary>
        /// The message as a LogoffResult, or null when it is another message.
        /// </summary>
        public static LogoffResult Convert(Message message)
        {
            return message as LogoffResult;
        }
    }
}
