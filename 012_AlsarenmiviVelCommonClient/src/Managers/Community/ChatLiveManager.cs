/*
 * Keeps live chats in the meeting manager and holds a local copy of the drawings on members'
 * videos. The constructor wires a ChatInitiator to the meeting manager, so a request the server
 * accepts becomes the running meeting, and a hang-up ends it. IsChatting and LiveVideoProvider
 * only read that meeting manager. Drawings are sent to the server first, and the local boards
 * change only after an OK answer. Every change and lookup of the boards takes a lock on the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Managers.Community
{
    /// <summary>
    /// Live video chats started from this client and the drawings on the members' videos; the
    /// running talk is the meeting manager's.
    /// </summary>
    public class ChatLiveManager : IChatLiveManager
    {
        private readonly MeetingLiveManager _meeting;
        private readonly List<InteractiveBoardInfo> _boards = new List<InteractiveBoardInfo>();

        /// <summary>
        /// A chat manager whose talks run in <paramref name="meeting"/>.
        /// </summary>
        public ChatLiveManager(MeetingLiveManager meeting)
        {
            _meeting = meeting;
            // RequestChat calls Began only when the server answers Ok, so ConsultationInfo is set
            // and IsChatting turns true only after a successful request.
            Initiator = new ChatInitiator(meeting.Began);
            Initiator.Disconnected += (s, e) =>
            {
                // Only Hangup, raised by CancelChatRequest, ends the meeting. ConnectFailed is
                // raised before Began could run, so there is no meeting to end.
                if (e == DisconnectedType.Hangup)
                {
                    _meeting.Ended();
                }
            };
        }

        /// <inheritdoc />
        public event EventHandler<InteractiveBoardInfo> InteractiveBoardInfoArrived;

        /// <inheritdoc />
        public event EventHandler<string> ClearInteractiveBoardArrived;

        /// <inheritdoc />
        public bool IsChatting => _meeting.ConsultationInfo != null;

        /// <inheritdoc />
        public ChatInitiator Initiator { get; }

        /// <inheritdoc />
        public ILiveVideoProvider LiveVideoProvider => _meeting.MeetingLiveVideoProvider;

        /// <inheritdoc />
        public IList<InteractiveBoardInfo> InteractiveBoards => _boards;

        /// <inheritdoc />
        public void SendMyInteractiveBoardData(SendInteractiveBoardData data)
        {
            var request = new InteractiveBoardRequest { UserIds = data.UserIds ?? new List<string>(), ChatSubscriberId = data.ChatSubscriberId, JsonData = data.JsonData };
            // The local copy changes only after an OK answer; on any other answer the boards stay
            // as they were.
            if (ResultMessage.Convert(CloudRequest.Send(request)) != CCR.OK)
            {
                return;
            }
            // GetInteractiveBoardInfo takes this same lock again, which C# allows on the thread
            // that already holds it, so the lookup and the add or update happen as one step.
            lock (_boards)
            {
                // There is one board per pair of account and chat subscriber, so a second send
                // replaces that board's JsonData instead of adding another entry.
                var mine = GetInteractiveBoardInfo(CloudRequest.AccountId, data.ChatSubscriberId);
                if (mine == null)
                {
                    _boards.Add(new InteractiveBoardInfo { SubscriberId = CloudRequest.AccountId, ChatSubscriberId = data.ChatSubscriberId, JsonData = data.JsonData });
                }
                else
                {
                    mine.JsonData = data.JsonData;
                }
            }
        }

        /// <inheritdoc />
        public void ClearInteractiveBoardData(ClearInteractiveBoardData data)
        {
            // The same request type is sent, with JsonData left unset.
            var request = new InteractiveBoardRequest { UserIds = data.UserIds ?? new List<string>(), ChatSubscriberId = data.ChatSubscriberId };
            if (ResultMessage.Convert(CloudRequest.Send(request)) != CCR.OK)
            {
                return;
            }
            lock (_boards)
            {
                // This removes the boards of every sender on that chat subscriber, not only this
                // account's board.
                _boards.RemoveAll(b => b.ChatSubscriberId == data.ChatSubscriberId);
            }
        }

        /// <inheritdoc />
        public InteractiveBoardInfo GetInteractiveBoardInfo(string userId, string chatSubscriberId)
        {
            lock (_boards)
            {
                // A board matches only when both ids are equal; otherwise the result is null.
                return _boards.FirstOrDefault(b => b.SubscriberId == userId && b.ChatSubscriberId == chatSubscriberId);
            }
        }
    }
}
