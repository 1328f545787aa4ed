using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation
{
    /// <summary>
    /// The filter of the consultation list.
    /// </summary>
    public class AppointmentFilter
    {
        /// <summary>Keyword.</summary>
        public string Keyword { get; set; }

        /// <summary>Start date time.</summary>
        public DateTime StartDateTime { get; set; }

        /// <summary>End date time.</summary>
        public DateTime EndDateTime { get; set; }
    }
}
