using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation
{
    /// <summary>
    /// The body parts a consultation can examine.
    /// </summary>
    public enum InspectionItemType
    {
        /// <summary>Abdomen.</summary>
        Abdomen,

        /// <summary>Thyroid.</summary>
        Thyroid,

        /// <summary>Breast.</summary>
        Breast,

        /// <summary>Heart.</summary>
        Heart,

        /// <summary>Vascular.</summary>
        Vascular,

        /// <summary>Obstetrics.</summary>
        Obstetrics,

        /// <summary>Gynecology.</summary>
        Gynecology,

        /// <summary>Other.</summary>
        Other,
    }
}
