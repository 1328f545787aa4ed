using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation
{
    /// <summary>
    /// The follow-up filter of the consultation list.
    /// </summary>
    public enum FollowUpVisitStatus
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Complete.</summary>
        Complete,

        /// <summary>Unfinished.</summary>
        Unfinished,
    }
}
