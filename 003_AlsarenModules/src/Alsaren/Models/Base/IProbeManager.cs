using System.Collections.Generic;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// The scanner's probes, their applications and the scan image.
    /// </summary>
    public interface IProbeManager
    {
        /// <summary>The probe of the active image.</summary>
        IProbe ActiveVisualProbe { get; }

        /// <summary>The applications shipped, by category.</summary>
        IEnumerable<ApplicationCategory> PreDefinedApplications { get; }

        /// <summary>The scan image.</summary>
        IScanImage ScanImage { get; }
    }
}
