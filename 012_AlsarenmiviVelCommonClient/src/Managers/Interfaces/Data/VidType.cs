using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The file kinds of exam data.
    /// </summary>
    public enum VidType
    {
        /// <summary>Srr.</summary>
        Srr,

        /// <summary>Vid2.</summary>
        Vid2,

        /// <summary>Ivid2.</summary>
        Ivid2,

        /// <summary>Ires.</summary>
        Ires,

        /// <summary>Dicom.</summary>
        Dicom,

        /// <summary>Jpg.</summary>
        Jpg,

        /// <summary>Mp4.</summary>
        Mp4,

        /// <summary>PET.</summary>
        Pet,

        /// <summary>Functional MRI.</summary>
        Fmri,

        /// <summary>Computed radiography.</summary>
        Cr,

        /// <summary>Digital radiography.</summary>
        Dr,
    }
}
