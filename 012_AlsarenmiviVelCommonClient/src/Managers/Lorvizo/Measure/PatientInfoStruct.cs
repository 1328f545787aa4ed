using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure
{
    /// <summary>
    /// A patient's details as a new exam or case is created or edited.
    /// </summary>
    public class PatientInfoStruct
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Patient id.</summary>
        public string PatientId { get; set; }

        /// <summary>Patient name.</summary>
        public string PatientName { get; set; }

        /// <summary>Patient age.</summary>
        public string PatientAge { get; set; }

        /// <summary>Patient gender.</summary>
        public string PatientGender { get; set; }

        /// <summary>Patient phone.</summary>
        public string PatientPhone { get; set; }

        /// <summary>Exam physician.</summary>
        public string ExamPhysician { get; set; }

        /// <summary>Medical history.</summary>
        public string MedicalHistory { get; set; }

        /// <summary>Patient birthday.</summary>
        public DateTime PatientBirthday { get; set; }

        /// <summary>Is automatic forwarding.</summary>
        public bool IsAutomaticForwarding { get; set; }

        /// <summary>Create time.</summary>
        public DateTime CreateTime { get; set; }
    }
}
