using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// Lists the central hospitals giving consultations.
    /// </summary>
    public class FindHospitalsRequest : ClientRequestMessage
    {
    }
}
