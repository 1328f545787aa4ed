using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// A remote member's place in a meeting.
    /// </summary>
    public abstract class ChatRemoteMemberViewModel : ChatTalkingMemberViewModel
    {
        /// <summary>Creates the place for the role.</summary>
        protected ChatRemoteMemberViewModel(MeetingRoleType roleType, string listenerId)
        {
            CurrentRoleType = roleType;
            Init(listenerId);
        }
    }
}
