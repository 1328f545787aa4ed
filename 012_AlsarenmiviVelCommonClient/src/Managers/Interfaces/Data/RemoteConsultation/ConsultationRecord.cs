using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation
{
    /// <summary>
    /// A remote consultation (appointment) and its patient.
    /// </summary>
    public class ConsultationRecord
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Patient name.</summary>
        public string PatientName { get; set; }

        /// <summary>Patient age.</summary>
        public string PatientAge { get; set; }

        /// <summary>Patient gender type.</summary>
        public GenderType PatientGenderType { get; set; }

        /// <summary>Patient past history.</summary>
        public string PatientPastHistory { get; set; }

        /// <summary>Patient id.</summary>
        public string PatientID { get; set; }

        /// <summary>Patient contact info.</summary>
        public string PatientContactInfo { get; set; }

        /// <summary>Patient diagnosis.</summary>
        public string PatientDiagnosis { get; set; }

        /// <summary>Patient birthday.</summary>
        public DateTime PatientBirthday { get; set; }

        /// <summary>Appointment time.</summary>
        public DateTime AppointmentTime { get; set; }

        /// <summary>Create time.</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>The body part examined.</summary>
        public string CheckPoint { get; set; }

        /// <summary>Scan doctor.</summary>
        public string ScanDoctor { get; set; }

        /// <summary>Device model.</summary>
        public string DeviceModel { get; set; }

        /// <summary>The hospital asking for the consultation.</summary>
        public OrganizationInfo PrimaryHosptial { get; set; } = new OrganizationInfo();

        /// <summary>The hospital giving it.</summary>
        public OrganizationInfo CentralHospital { get; set; } = new OrganizationInfo();

        /// <summary>The expert.</summary>
        public DoctorInfo ExpertInfo { get; set; }

        /// <summary>The terminal the patient is scanned on.</summary>
        public TerminalInfo TerminalInfo { get; set; }

        /// <summary>State.</summary>
        public ConsultationState State { get; set; }
    }
}
