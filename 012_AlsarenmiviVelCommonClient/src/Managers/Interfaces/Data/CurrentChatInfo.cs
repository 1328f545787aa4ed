using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The chat just joined.
    /// </summary>
    public class CurrentChatInfo
    {
        /// <summary>Chat id.</summary>
        public string ChatId { get; set; }
    }
}
