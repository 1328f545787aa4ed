using System;
using System.Linq;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Managers.Community
{
    /// <summary>
    /// Starts live chats from this client: the request and its cancellation are the server's
    /// signalling; the live media is not rebuilt.
    /// </summary>
    public class ChatInitiator
    {
        private readonly Action<LocalChatTable, TerminalInfo, LiveTalkingMode> _started;
        private ChatRequest _request;

        /// <summary>
        /// An initiator telling <paramref name="started"/> of each request the server took.
        /// </summary>
        public ChatInitiator(Action<LocalChatTable, TerminalInfo, LiveTalkingMode> started)
        {
            _started = started;
        }

        /// <summary>Raised when the other side joined.</summary>
        public event EventHandler<CurrentChatInfo> JoinChatNotifyArrived;

        /// <summary>Raised when the request failed or the chat ended.</summary>
        public event EventHandler<DisconnectedType> Disconnected;

        /// <summary>Raised when the other side rejected.</summary>
        public event EventHandler<ChatSubscriberInfo> RejectChatNotifyArrived;

        /// <summary>Requests a chat with the table's members.</summary>
        public ChatRequestResult RequestChat(LocalChatTable table, FeatureSource featureSource, TerminalInfo terminalInfo, LiveTalkingMode mode)
        {
            var request = new ChatRequest
            {
                TableId = table?.Id,
                MemberIds = table?.TableMembers.Select(m => m.MemberId).ToList() ?? new System.Collections.Generic.List<string>(),
                TerminalId = terminalInfo?.Id,
                Mode = mode,
                Operation = ClientMessageOperationType.Add,
            };
            var state = (CloudRequest.Send(request) as LiveStateResult)?.State ?? LiveStates.UnknownError;
            if (state != LiveStates.Ok)
            {
                Disconnected?.Invoke(this, DisconnectedType.ConnectFailed);
                return new ChatRequestResult { State = state };
            }
            _request = request;
            _started(table, terminalInfo, mode);
            return new ChatRequestResult { State = state };
        }

        /// <summary>Cancels the request.</summary>
        public void CancelChatRequest()
        {
            var request = _request;
            if (request == null)
            {
                return;
            }
            _request = null;
            CloudRequest.Send(new ChatRequest { TableId = request.TableId, Operation = ClientMessageOperationType.Delete, EndForAll = true });
            Disconnected?.Invoke(this, DisconnectedType.Hangup);
        }
    }
}
