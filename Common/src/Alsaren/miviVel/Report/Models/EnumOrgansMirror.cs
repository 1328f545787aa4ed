using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// The organs an AI report covers (0 none).
    /// </summary>
    public enum EnumOrgansMirror
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Breast.</summary>
        Breast,

        /// <summary>Thyroid.</summary>
        Thyroid,

        /// <summary>Carotid.</summary>
        Carotid,

        /// <summary>Liver.</summary>
        Liver,
    }
}
