using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels.ConsultationViewModel
{
    /// <summary>
    /// The meeting initiator's place.
    /// </summary>
    public class InitiatorMemberViewModel : ChatRemoteMemberViewModel
    {
        /// <summary>Creates the place.</summary>
        public InitiatorMemberViewModel() : base(MeetingRoleType.Initiator, null) { }
    }
}
