using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community
{
    /// <summary>
    /// The account's drawing to send to the members.
    /// </summary>
    public class SendInteractiveBoardData
    {
        /// <summary>User ids.</summary>
        public List<string> UserIds { get; set; }

        /// <summary>Chat subscriber id.</summary>
        public string ChatSubscriberId { get; set; }

        /// <summary>Json data.</summary>
        public string JsonData { get; set; }
    }
}
