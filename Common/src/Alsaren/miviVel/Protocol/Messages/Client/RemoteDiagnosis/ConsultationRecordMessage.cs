using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// A consultation: an appointment of a patient with a central hospital's expert.
    /// </summary>
    public class ConsultationRecordMessage
    {
        /// <summary>Id; empty for a new consultation.</summary>
        public string Id { get; set; }

        /// <summary>Patient name.</summary>
        public string PatientName { get; set; }

        /// <summary>Patient age.</summary>
        public string PatientAge { get; set; }

        /// <summary>Patient gender.</summary>
        public GenderType PatientGenderType { get; set; }

        /// <summary>Past history.</summary>
        public string PatientPastHistory { get; set; }

        /// <summary>Patient id.</summary>
        public string PatientID { get; set; }

        /// <summary>Contact.</summary>
        public string PatientContactInfo { get; set; }

        /// <summary>Diagnosis.</summary>
        public string PatientDiagnosis { get; set; }

        /// <summary>Birthday.</summary>
        public DateTime PatientBirthday { get; set; }

        /// <summary>Appointment time.</summary>
        public DateTime AppointmentTime { get; set; }

        /// <summary>When it was created.</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>Part to check.</summary>
        public string CheckPoint { get; set; }

        /// <summary>Scanning doctor.</summary>
        public string ScanDoctor { get; set; }

        /// <summary>Device model.</summary>
        public string DeviceModel { get; set; }

        /// <summary>The applying (primary) hospital.</summary>
        public IdNameMessage PrimaryHospital { get; set; }

        /// <summary>The central hospital.</summary>
        public IdNameMessage CentralHospital { get; set; }

        /// <summary>The expert, when one is named.</summary>
        public IdNameMessage Expert { get; set; }

        /// <summary>The scanner (terminal) the patient is examined on.</summary>
        public IdNameMessage Terminal { get; set; }

        /// <summary>State (the client's ConsultationState values).</summary>
        public int State { get; set; }
    }
}
