using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures.Training;

namespace Alsaren.miviVel.Common.Client.Managers.Training
{
    /// <summary>
    /// The live chat of a course between the teacher and a guest.
    /// </summary>
    public abstract class TrainingChatRoom
    {
        /// <summary>Raised with the guest's pull address when the guest's video can be pulled.</summary>
        public abstract event Action<string> GuestStartPull;

        /// <summary>Raised when this client pushes again.</summary>
        public abstract event Action RoleStartPushed;

        /// <summary>Raised when the guest left.</summary>
        public abstract event Action Disconnected;

        /// <summary>Raised when the guest rejected the call.</summary>
        public abstract event Action GuestRejected;

        /// <summary>Calls a member into the chat.</summary>
        public abstract void InviteMember(TrainingMember member);

        /// <summary>Cancels the call.</summary>
        public abstract void CancelInvite();

        /// <summary>Ends the guest's connection; whether it ended.</summary>
        public abstract bool Disconnect();

        /// <summary>Hangs up the chat.</summary>
        public abstract void TrainingChatLiveHangup(TrainningRoleTypeInChatting role);

        /// <summary>Pushes this client's video again.</summary>
        public abstract void CurrentRoleStartPush(TrainningRoleTypeInChatting role);
    }
}
