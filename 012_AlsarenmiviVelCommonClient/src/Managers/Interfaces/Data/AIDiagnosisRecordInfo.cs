using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The AI diagnosis of one organ of an exam.
    /// </summary>
    public class AIDiagnosisRecordInfo
    {
        /// <summary>The organ.</summary>
        public EnumOrgansMirror Organ { get; set; }

        /// <summary>How far its diagnosis has got.</summary>
        public AIDiagnosisState Status { get; set; }
    }
}
