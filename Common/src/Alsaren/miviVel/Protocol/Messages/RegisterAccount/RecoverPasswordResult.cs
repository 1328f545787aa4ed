using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// Outcome of a password recovery step.
    /// </summary>
    public class RecoverPasswordResult : Message
    {
        /// <summary>Status.</summary>
        public RecoverPasswordStatus Status { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static RecoverPasswordResult Convert(Message message) => message as RecoverPasswordResult;
    }
}
