using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// Creates a case (an exam record) with its images.
    /// </summary>
    public class CreateCaseRequest : ClientRequestMessage
    {
        /// <summary>Patient id.</summary>
        public string PatientId { get; set; }

        /// <summary>Patient name.</summary>
        public string PatientName { get; set; }

        /// <summary>The images, in order.</summary>
        public List<CaseImageMessage> Images { get; set; }
    }
}
