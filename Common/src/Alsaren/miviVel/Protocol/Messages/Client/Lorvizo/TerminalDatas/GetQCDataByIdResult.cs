using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// The quality-control scores of an exam data.
    /// </summary>
    public class GetQCDataByIdResult
    {
        /// <summary>The scores, one per scoring account.</summary>
        public List<QualityControlDataClientMessage> QualityControlDatas { get; set; }
    }
}
