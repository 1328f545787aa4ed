using System;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Protocol.Messages.Client.Teaching;

namespace Alsaren.miviVel.Common.Client.Managers.Training
{
    /// <summary>
    /// The live chat of a course between the teacher and a guest, over the server's signalling;
    /// the live video is not rebuilt.
    /// </summary>
    public class TrainingChatRoom
    {
        private readonly Func<string> _courseId;
        private string _memberId;

        /// <summary>
        /// The chat room of the course whose id <paramref name="courseId"/> gives.
        /// </summary>
        public TrainingChatRoom(Func<string> courseId)
        {
            _courseId = courseId;
        }

        /// <summary>Raised with the guest's pull address when the guest's video can be pulled.</summary>
        public event Action<string> GuestStartPull;

        /// <summary>Raised when this client pushes again.</summary>
        public event Action RoleStartPushed;

        /// <summary>Raised when the guest left.</summary>
        public event Action Disconnected;

        /// <summary>Raised when the guest rejected the call.</summary>
        public event Action GuestRejected;

        /// <summary>Calls a member into the chat.</summary>
        public void InviteMember(TrainingMember member)
        {
            var result = Send(member?.MemberId, ClientMessageOperationType.Add);
            if (result?.Accepted == true)
            {
                _memberId = member.MemberId;
                GuestStartPull?.Invoke(result.PullUrl);
            }
            else
            {
                GuestRejected?.Invoke();
            }
        }

        /// <summary>Cancels the call.</summary>
        public void CancelInvite()
        {
            Disconnect();
        }

        /// <summary>Ends the guest's connection; whether it ended.</summary>
        public bool Disconnect()
        {
            var memberId = _memberId;
            if (memberId == null || Send(memberId, ClientMessageOperationType.Delete)?.Accepted != true)
            {
                return false;
            }
            _memberId = null;
            Disconnected?.Invoke();
            return true;
        }

        /// <summary>Hangs up the chat.</summary>
        public void TrainingChatLiveHangup(TrainningRoleTypeInChatting role)
        {
            Disconnect();
        }

        /// <summary>Pushes this client's video again.</summary>
        public void CurrentRoleStartPush(TrainningRoleTypeInChatting role)
        {
            if (_memberId != null && Send(_memberId, ClientMessageOperationType.Update)?.Accepted == true)
            {
                RoleStartPushed?.Invoke();
            }
        }

        private CourseChatResult Send(string memberId, ClientMessageOperationType operation)
        {
            return CloudRequest.Send(new CourseChatRequest { CourseId = _courseId(), MemberId = memberId, Operation = operation }) as CourseChatResult;
        }
    }
}
