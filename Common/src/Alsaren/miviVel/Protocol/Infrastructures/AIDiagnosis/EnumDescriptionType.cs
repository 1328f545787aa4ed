using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis
{
    /// <summary>
    /// Kinds of text the AI attaches to a detected object.
    /// </summary>
    public enum EnumDescriptionType
    {
        /// <summary>Lesion desc.</summary>
        LesionDesc,

        /// <summary>Edge desc.</summary>
        EdgeDesc,

        /// <summary>Degree desc.</summary>
        DegreeDesc,
    }
}
