using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures.Training;

namespace Alsaren.miviVel.Common.Client.Managers.Training
{
    /// <summary>
    /// A member who can be called into a course's live chat.
    /// </summary>
    public class TrainingMember
    {
        /// <summary>Member id.</summary>
        public string MemberId { get; set; }

        /// <summary>Member name.</summary>
        public string MemberName { get; set; }

        /// <summary>Member small avatar.</summary>
        public byte[] MemberSmallAvatar { get; set; }

        /// <summary>Trainning role type in chatting.</summary>
        public TrainningRoleTypeInChatting TrainningRoleTypeInChatting { get; set; }
    }
}
