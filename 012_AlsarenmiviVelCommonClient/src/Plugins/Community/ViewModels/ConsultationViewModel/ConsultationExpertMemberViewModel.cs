using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels.ConsultationViewModel
{
    /// <summary>
    /// The consulting expert's place.
    /// </summary>
    public class ConsultationExpertMemberViewModel : ChatRemoteMemberViewModel
    {
        /// <summary>Creates the place.</summary>
        public ConsultationExpertMemberViewModel(string listenerId) : base(MeetingRoleType.Expert, listenerId) { }
    }
}
