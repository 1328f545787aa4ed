using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A member answering a chat request.
    /// </summary>
    public class ChatSubscriberInfo
    {
        /// <summary>Subscriber id.</summary>
        public string SubscriberId { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }
    }
}
