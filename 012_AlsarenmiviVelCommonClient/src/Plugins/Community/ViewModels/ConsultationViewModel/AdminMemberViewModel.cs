using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels.ConsultationViewModel
{
    /// <summary>
    /// The picture administrator's place.
    /// </summary>
    public class AdminMemberViewModel : ChatRemoteMemberViewModel
    {
        /// <summary>Creates the place.</summary>
        public AdminMemberViewModel(string listenerId) : base(MeetingRoleType.Pictrue, listenerId) { }
    }
}
