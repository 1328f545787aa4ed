using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis
{
    /// <summary>
    /// Labels the AI gives a detected object; ranges run from a start to an End value.
    /// </summary>
    public enum AILabelEnum
    {
        /// <summary>Background.</summary>
        Background,

        /// <summary>Normal.</summary>
        Normal,

        /// <summary>Normal end.</summary>
        NormalEnd,

        /// <summary>Abnormal.</summary>
        Abnormal,

        /// <summary>Birads1.</summary>
        BIRADS1,

        /// <summary>Birads11.</summary>
        BIRADS11,

        /// <summary>Birads2.</summary>
        BIRADS2,

        /// <summary>Birads3.</summary>
        BIRADS3,

        /// <summary>Birads41.</summary>
        BIRADS41,

        /// <summary>Birads42.</summary>
        BIRADS42,

        /// <summary>Birads43.</summary>
        BIRADS43,

        /// <summary>Birads5.</summary>
        BIRADS5,

        /// <summary>Nodule.</summary>
        Nodule,

        /// <summary>Calcified nodule.</summary>
        CalcifiedNodule,

        /// <summary>Noduleadea.</summary>
        Noduleadea,

        /// <summary>Abnormal end.</summary>
        AbnormalEnd,
    }
}
