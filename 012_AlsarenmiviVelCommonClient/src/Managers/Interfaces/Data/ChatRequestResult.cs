using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The server's answer to a chat request.
    /// </summary>
    public class ChatRequestResult
    {
        /// <summary>State.</summary>
        public LiveStates State { get; set; }
    }
}
