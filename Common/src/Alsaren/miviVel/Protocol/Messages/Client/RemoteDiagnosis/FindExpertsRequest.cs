using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// Lists a hospital's experts.
    /// </summary>
    public class FindExpertsRequest : ClientRequestMessage
    {

        /// <summary>The hospital.</summary>
        public string HospitalId { get; set; }
    }
}
