using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// An account's role in remote consultations.
    /// </summary>
    public enum ConsultationRoleType
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Central hospital.</summary>
        CentralHospital,

        /// <summary>Primary hospital.</summary>
        PrimaryHospital,

        /// <summary>Technical expert.</summary>
        TechnicalExpert,

        /// <summary>Present.</summary>
        Present,

        /// <summary>Treating physician.</summary>
        TreatingPhysician,

        /// <summary>Formal report editor.</summary>
        FormalReportEditor,

        /// <summary>Offline diagnosis.</summary>
        OfflineDiagnosis,

        /// <summary>Super expert.</summary>
        SuperExpert,
    }
}
