using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// An exam and its patient.
    /// </summary>
    public class ExamRecord
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Patient id.</summary>
        public string PatientId { get; set; }

        /// <summary>Patient name.</summary>
        public string PatientName { get; set; }

        /// <summary>Age.</summary>
        public string Age { get; set; }

        /// <summary>The patient's gender.</summary>
        public string Male { get; set; }

        /// <summary>Mobile.</summary>
        public string Mobile { get; set; }

        /// <summary>Exam doctor.</summary>
        public string ExamDoctor { get; set; }

        /// <summary>The medical history.</summary>
        public string PrelDiagnosis { get; set; }

        /// <summary>Birthday.</summary>
        public DateTime Birthday { get; set; }

        /// <summary>Is automatic forwarding.</summary>
        public bool IsAutomaticForwarding { get; set; }

        /// <summary>Whether the exam has a carotid 3D scan.</summary>
        public bool HasCarotid3D { get; set; }

        /// <summary>The AI diagnosis of each organ examined.</summary>
        public List<AIDiagnosisRecordInfo> AIDiagnosisRecordInfos { get; set; } = new List<AIDiagnosisRecordInfo>();

        /// <summary>
        /// The furthest state the AI diagnosis of any organ has got to; None when there is none.
        /// </summary>
        public AIDiagnosisState GetExistAIDiagnosisStatus()
        {
            var state = AIDiagnosisState.None;
            foreach (var info in AIDiagnosisRecordInfos ?? new List<AIDiagnosisRecordInfo>())
            {
                state = info.Status > state ? info.Status : state;
            }
            return state;
        }
    }
}
