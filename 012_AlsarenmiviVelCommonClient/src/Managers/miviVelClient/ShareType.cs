using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.miviVelClient
{
    /// <summary>
    /// What is shared.
    /// </summary>
    public enum ShareType
    {
        /// <summary>Report.</summary>
        Report,

        /// <summary>Exam record.</summary>
        ExamRecord,

        /// <summary>Exam data.</summary>
        ExamData,
    }
}
