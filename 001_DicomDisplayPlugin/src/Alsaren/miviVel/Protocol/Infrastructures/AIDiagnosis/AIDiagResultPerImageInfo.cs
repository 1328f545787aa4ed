using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis
{
    /// <summary>
    /// The AI result of one image: one entry per organ diagnosed.
    /// </summary>
    public class AIDiagResultPerImageInfo
    {
        /// <summary>The organs' results.</summary>
        public List<AIDiagResultPerOrganInfo> OrganDiagResults { get; set; }
    }
}
