using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// Asks for the quality-control scores of an exam data.
    /// </summary>
    public class GetQualityControlDatasByIdRequest : Message
    {
        /// <summary>The exam data.</summary>
        public string ExamDataId { get; set; }
    }
}
