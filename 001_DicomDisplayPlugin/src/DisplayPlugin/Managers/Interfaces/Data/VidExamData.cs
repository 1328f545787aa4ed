using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis;

namespace DisplayPlugin.Managers.Interfaces.Data
{
    /// <summary>
    /// The exam a host channel shows.
    /// </summary>
    public class VidExamData
    {
        /// <summary>The exam data's id.</summary>
        public string Id { get; set; }

        /// <summary>The exam record the data belongs to.</summary>
        public string ExamRecordId { get; set; }

        /// <summary>The token of the exam's file, used to share it.</summary>
        public string FileToken { get; set; }

        /// <summary>Whether the exam is a movie (a cine) rather than a single image.</summary>
        public bool IsMovie { get; set; }

        /// <summary>The AI diagnosis state; above 0 once results are there.</summary>
        public int AIDiagnosisStatus { get; set; }

        /// <summary>The AI results, one per diagnosed frame.</summary>
        public List<AIDiagResultInfo> AIDiagResults { get; set; }

        /// <summary>Whether the quality-control mark shows.</summary>
        public bool IfShowQCLogo { get; set; }

        /// <summary>The last quality-control score.</summary>
        public double CurrentQCScore { get; set; }

        /// <summary>How many times the exam was scored.</summary>
        public int QualityControlCount { get; set; }
    }
}
