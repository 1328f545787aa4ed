using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// Lists the evaluations of the account's consultations.
    /// </summary>
    public class FindConsultationEvaluationsRequest : ClientRequestMessage
    {
    }
}
