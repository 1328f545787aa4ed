/*
 * Tracks the running talk and whether its terminal's live view is on. ChatLiveManager calls Began
 * after a chat request succeeds, which builds ConsultationInfo with this client as initiator.
 * RetryOpenTerminal asks the server to open a terminal in that talk and, on Success, marks it as
 * the living terminal. ExitMeeting and a hang-up both reach Ended, which clears the talk and the
 * live view.
 */
using System;
using System.Linq;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Managers.Community
{
    /// <summary>
    /// The running live talk (a chat or a consultation meeting) and its terminal's live view, over
    /// the server's signalling; the live media is not rebuilt.
    /// </summary>
    public class MeetingLiveManager : IMeetingLiveManager
    {
        /// <summary>
        /// Starts as Idle. Began sets ChatStart, a successful RetryOpenTerminal sets LiveStart, and
        /// Ended goes back to Idle.
        /// </summary>
        private LiveStates _state = LiveStates.Idle;

        /// <inheritdoc />
        public event EventHandler<OpenTerminalSuccessParameter> RequestOpenTerminalSucceed;

        /// <inheritdoc />
        public event Action TerminalClosed;

        /// <inheritdoc />
        public event EventHandler<TerminalScreenState> TerminalLiveScreenStateChanged;

        /// <inheritdoc />
        public bool IsMeeting { get; set; }

        /// <inheritdoc />
        public ConsultationInfo ConsultationInfo { get; private set; }

        /// <inheritdoc />
        public MeetingInitiator MeetingInitiator { get; } = new MeetingInitiator();

        /// <inheritdoc />
        public MeetingRecipient MeetingRecipient { get; } = new MeetingRecipient();

        /// <inheritdoc />
        public MeetingLiveVideoProvider MeetingLiveVideoProvider { get; } = new MeetingLiveVideoProvider();

        /// <inheritdoc />
        public LiveStates GetCurrentLiveStatus()
        {
            return _state;
        }

        /// <inheritdoc />
        public LiveStates RetryOpenTerminal(TerminalInfo terminalInfo, bool isManuallyRetry = false)
        {
            var meeting = ConsultationInfo;
            // With no running talk or no terminal, nothing is sent.
            if (meeting == null || terminalInfo == null)
            {
                return LiveStates.TargetDisconnected;
            }
            // Sends an Update on the running talk's table to add the terminal to it.
            var request = new ChatRequest { TableId = meeting.ChatTable?.Id, TerminalId = terminalInfo.Id, Mode = meeting.LiveTalkingMode, Operation = ClientMessageOperationType.Update };
            var state = (CloudRequest.Send(request) as LiveStateResult)?.State ?? LiveStates.UnknownError;
            // The state is written whatever the answer, including UnknownError when no result
            // came.
            terminalInfo.State = state;
            // Only Success opens the live view; any other state leaves the meeting and the living
            // terminal unchanged.
            if (state == LiveStates.Success)
            {
                meeting.TerminalInfo = terminalInfo;
                MeetingLiveVideoProvider.LivingTerminal = terminalInfo;
                _state = LiveStates.LiveStart;
                // IsFromRefresh is the inverse of isManuallyRetry, so a call with the default
                // false reports a refresh.
                RequestOpenTerminalSucceed?.Invoke(this, new OpenTerminalSuccessParameter { TerminalInfo = terminalInfo, IsFromRefresh = !isManuallyRetry });
            }
            return state;
        }

        /// <inheritdoc />
        public void ExitMeeting(bool endForAll, string memberName = "", string terminalId = "")
        {
            var meeting = ConsultationInfo;
            if (meeting == null)
            {
                return;
            }
            // The answer is ignored: Ended runs even if the request failed, so the talk always
            // closes locally.
            CloudRequest.Send(new ChatRequest { TableId = meeting.ChatTable?.Id, TerminalId = terminalId, Operation = ClientMessageOperationType.Delete, EndForAll = endForAll });
            Ended();
        }

        /// <summary>
        /// A talk this client asked for started: it becomes the running meeting, this client its
        /// initiator.
        /// </summary>
        internal void Began(LocalChatTable table, TerminalInfo terminalInfo, LiveTalkingMode mode)
        {
            var meeting = new ConsultationInfo { ChatTable = table, TerminalInfo = terminalInfo, LiveTalkingMode = mode, ChatRole = MeetingRoleType.Initiator };
            // This account comes first as the accepted initiator, then each table member as an
            // idle recipient; a table with two members gives three entries.
            meeting.MeetingMemberInfos.Add(new MeetingMemberInfo { Id = CloudRequest.AccountId, RoleType = MeetingRoleType.Initiator, State = LiveStates.Ok });
            meeting.MeetingMemberInfos.AddRange(table.TableMembers.Select(m => new MeetingMemberInfo { Id = m.MemberId, Name = m.MemberName, RoleType = MeetingRoleType.Recipient, State = LiveStates.Idle }));
            ConsultationInfo = meeting;
            _state = LiveStates.ChatStart;
        }

        /// <summary>The running talk ended: its terminal's live view closes.</summary>
        internal void Ended()
        {
            // Checked before clearing, so TerminalClosed is raised only when a terminal's live
            // view was on.
            var living = MeetingLiveVideoProvider.LivingTerminal != null;
            ConsultationInfo = null;
            MeetingLiveVideoProvider.LivingTerminal = null;
            _state = LiveStates.Idle;
            if (living)
            {
                TerminalClosed?.Invoke();
            }
        }
    }
}
