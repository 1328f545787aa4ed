using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Account
{
    /// <summary>
    /// The account's terminals found.
    /// </summary>
    public class FindAccountTerminalsResult : Message
    {
        /// <summary>The terminals.</summary>
        public List<AccountTerminalMessage> Terminals { get; set; } = new List<AccountTerminalMessage>();

        /// <summary>
        /// The message as a FindAccountTerminalsResult, or null when it is another message.
        /// </summary>
        public static FindAccountTerminalsResult Convert(Message message)
        {
            return message as FindAccountTerminalsResult;
        }
    }
}
