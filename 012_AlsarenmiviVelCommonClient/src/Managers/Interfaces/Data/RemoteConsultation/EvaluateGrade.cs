using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation
{
    /// <summary>
    /// A consultation's evaluation, and the filter over it.
    /// </summary>
    public enum EvaluateGrade
    {
        /// <summary>All.</summary>
        All,

        /// <summary>Not evaluate.</summary>
        NotEvaluate,

        /// <summary>Good.</summary>
        Good,

        /// <summary>Common.</summary>
        Common,

        /// <summary>Satisfied.</summary>
        Satisfied,

        /// <summary>General.</summary>
        General,

        /// <summary>Unsatisfied.</summary>
        Unsatisfied,
    }
}
