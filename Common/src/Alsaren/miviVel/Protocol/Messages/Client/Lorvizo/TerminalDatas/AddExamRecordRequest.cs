using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// Adds an exam record for a patient, or changes the one with its id.
    /// </summary>
    public class AddExamRecordRequest : ClientRequestMessage
    {
        /// <summary>Exam record id.</summary>
        public string Id { get; set; }

        /// <summary>Patient id.</summary>
        public string PatientId { get; set; }

        /// <summary>Patient name.</summary>
        public string PatientName { get; set; }

        /// <summary>Age.</summary>
        public string Age { get; set; }

        /// <summary>Gender.</summary>
        public string Gender { get; set; }

        /// <summary>Phone.</summary>
        public string Mobile { get; set; }

        /// <summary>Exam doctor.</summary>
        public string ExamDoctor { get; set; }

        /// <summary>Medical history.</summary>
        public string MedicalHistory { get; set; }

        /// <summary>Birthday.</summary>
        public DateTime Birthday { get; set; }

        /// <summary>Whether the exam is forwarded automatically.</summary>
        public bool IsAutomaticForwarding { get; set; }

        /// <summary>When it was created.</summary>
        public DateTime CreateTime { get; set; }
    }
}
