using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// The other side hung up.
    /// </summary>
    public class HangupNotification : Message
    {
        /// <summary>User id.</summary>
        public string UserId { get; set; }
    }
}
