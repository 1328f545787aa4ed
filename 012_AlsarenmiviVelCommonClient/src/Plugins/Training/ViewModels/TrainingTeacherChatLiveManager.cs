using System;
using Alsaren.miviVel.Common.Client.Managers.Training;

namespace Alsaren.miviVel.Common.Client.Plugins.Training.ViewModels
{
    /// <summary>
    /// The teacher's side of a course's live chat with a guest: calls the guest, pulls the guest's
    /// video and ends the connection, over the training chat room.
    /// </summary>
    public class TrainingTeacherChatLiveManager : TrainingChatLiveBase
    {
        /// <summary>The most characters of a member's name shown on the guest button.</summary>
        public const int MaxMemberNameLength = 8;

        /// <summary>
        /// Creates the manager over the course's chat room.
        /// </summary>
        public TrainingTeacherChatLiveManager()
        {
            TrainingChatRoom.GuestStartPull += OnGuestStartPull;
            TrainingChatRoom.RoleStartPushed += OnCurrentRoleStartPush;
            TrainingChatRoom.Disconnected += OnDisconnected;
            TrainingChatRoom.GuestRejected += OnGuestRejected;
        }

        /// <summary>Raised with the guest's pull address when the guest's video can be pulled.</summary>
        public event Action<string> CurrentClientStartPull;

        /// <summary>Raised when this client pushes its own video again.</summary>
        public event Action CurrentClientStartPush;

        /// <summary>Raised when the guest left.</summary>
        public event Action Disconnected;

        /// <summary>Raised when the guest rejected the call.</summary>
        public event Action TrainingGuestReject;

        /// <summary>The width the guest's video is pulled at.</summary>
        public int GuestTrainingWidth { get; set; } = 640;

        /// <summary>The height the guest's video is pulled at.</summary>
        public int GuestTrainingHeight { get; set; } = 360;

        /// <summary>Calls a member into the chat.</summary>
        public void OnInviteMember(TrainingMember member)
        {
            TrainingChatRoom.InviteMember(member);
        }

        /// <summary>Cancels the call.</summary>
        public void CancelLiveTalking()
        {
            TrainingChatRoom.CancelInvite();
        }

        /// <summary>Ends the guest's connection; whether it ended.</summary>
        public bool DisconnectCom()
        {
            return TrainingChatRoom.Disconnect();
        }

        /// <summary>The name, cut to <see cref="MaxMemberNameLength"/> characters with "..." when longer.</summary>
        public string LimitMemberNameLength(string name)
        {
            return name == null || name.Length <= MaxMemberNameLength ? name : name.Substring(0, MaxMemberNameLength) + "...";
        }

        private void OnGuestStartPull(string url)
        {
            IsChatting = true;
            CurrentClientStartPull?.Invoke(url);
        }

        private void OnCurrentRoleStartPush()
        {
            CurrentClientStartPush?.Invoke();
        }

        private void OnDisconnected()
        {
            IsChatting = false;
            Disconnected?.Invoke();
        }

        private void OnGuestRejected()
        {
            TrainingGuestReject?.Invoke();
        }

        /// <summary>Leaves the chat room's events.</summary>
        protected override void DoDispose()
        {
            TrainingChatRoom.GuestStartPull -= OnGuestStartPull;
            TrainingChatRoom.RoleStartPushed -= OnCurrentRoleStartPush;
            TrainingChatRoom.Disconnected -= OnDisconnected;
            TrainingChatRoom.GuestRejected -= OnGuestRejected;
            base.DoDispose();
        }
    }
}
