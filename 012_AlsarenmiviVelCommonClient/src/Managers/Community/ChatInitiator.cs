using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Push.Configuration;

namespace Alsaren.miviVel.Common.Client.Managers.Community
{
    /// <summary>
    /// Starts live chats from this client.
    /// </summary>
    public abstract class ChatInitiator
    {
        /// <summary>Raised when the other side joined.</summary>
        public abstract event EventHandler<CurrentChatInfo> JoinChatNotifyArrived;

        /// <summary>Raised when the request failed or the chat ended.</summary>
        public abstract event EventHandler<DisconnectedType> Disconnected;

        /// <summary>Raised when the other side rejected.</summary>
        public abstract event EventHandler<ChatSubscriberInfo> RejectChatNotifyArrived;

        /// <summary>Requests a chat with the table's members.</summary>
        public abstract ChatRequestResult RequestChat(LocalChatTable table, FeatureSource featureSource, TerminalInfo terminalInfo, LiveTalkingMode mode);

        /// <summary>Cancels the request.</summary>
        public abstract void CancelChatRequest();
    }
}
