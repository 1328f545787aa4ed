using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation
{
    /// <summary>
    /// Where a consultation stands.
    /// </summary>
    public enum ConsultationState
    {
        /// <summary>Queue.</summary>
        Queue,

        /// <summary>Arranged.</summary>
        Arranged,

        /// <summary>Consulting.</summary>
        Consulting,

        /// <summary>Complete.</summary>
        Complete,

        /// <summary>Missed.</summary>
        Missed,

        /// <summary>With drawn.</summary>
        WithDrawn,
    }
}
