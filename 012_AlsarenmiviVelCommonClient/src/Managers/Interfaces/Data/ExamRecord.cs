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
    }
}
