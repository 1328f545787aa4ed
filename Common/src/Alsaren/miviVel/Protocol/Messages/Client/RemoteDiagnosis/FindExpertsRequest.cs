using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// Lists a hospital's experts.
    /// </summary>
    public class FindExpertsRequest : Message
    {
        /// <summary>The account the request is sent for.</summary>
        public ClientAccountMessage AccountData { get; set; }

        /// <summary>The hospital.</summary>
        public string HospitalId { get; set; }
    }
}
