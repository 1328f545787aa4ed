using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// Outcome of a registration step.
    /// </summary>
    public class RegistAccountResult : Message
    {
        /// <summary>Status.</summary>
        public RegistAccountStatus Status { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static RegistAccountResult Convert(Message message) => message as RegistAccountResult;
    }
}
