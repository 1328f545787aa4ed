using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Args;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Live video chats.
    /// </summary>
    public interface IChatLiveManager
    {
        /// <summary>Whether a chat is running.</summary>
        bool IsChatting { get; }

        /// <summary>Starts chats from this client.</summary>
        ChatInitiator Initiator { get; }

        /// <summary>The live talk's video frames.</summary>
        ILiveVideoProvider LiveVideoProvider { get; }

        /// <summary>Raised when a member's drawing arrived.</summary>
        event EventHandler<InteractiveBoardInfo> InteractiveBoardInfoArrived;

        /// <summary>Raised with a member's id when the drawings on its video were cleared.</summary>
        event EventHandler<string> ClearInteractiveBoardArrived;

        /// <summary>The drawings received.</summary>
        IList<InteractiveBoardInfo> InteractiveBoards { get; }

        /// <summary>Sends the account's drawing to the members.</summary>
        void SendMyInteractiveBoardData(SendInteractiveBoardData data);

        /// <summary>Clears the drawings on a member's video for the members.</summary>
        void ClearInteractiveBoardData(ClearInteractiveBoardData data);

        /// <summary>A member's drawing on another member's video; null when there is none.</summary>
        InteractiveBoardInfo GetInteractiveBoardInfo(string userId, string chatSubscriberId);
    }
}
