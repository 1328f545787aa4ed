using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation
{
    /// <summary>
    /// Orders consultations by appointment time, latest first, then by id.
    /// </summary>
    public class ConsultationRecordCompare : IComparer<ConsultationRecord>
    {
        /// <summary>-1 when x comes first.</summary>
        public int Compare(ConsultationRecord x, ConsultationRecord y)
        {
            var byTime = (y?.AppointmentTime ?? DateTime.MinValue).CompareTo(x?.AppointmentTime ?? DateTime.MinValue);
            return byTime != 0 ? Math.Sign(byTime) : Math.Sign(string.CompareOrdinal(x?.Id, y?.Id));
        }
    }
}
