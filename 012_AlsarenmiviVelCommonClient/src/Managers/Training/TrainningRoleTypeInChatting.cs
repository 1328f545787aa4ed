using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures.Training;

namespace Alsaren.miviVel.Common.Client.Managers.Training
{
    /// <summary>
    /// Who talks in a course's live chat.
    /// </summary>
    public enum TrainningRoleTypeInChatting
    {
        /// <summary>Teacher join room.</summary>
        TeacherJoinRoom,

        /// <summary>Guest join room.</summary>
        GuestJoinRoom,
    }
}
