using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// The quality-control scores of an exam data.
    /// </summary>
    public class GetQCDataByIdResult : Message
    {
        /// <summary>The scores, one per scoring account.</summary>
        public List<QualityControlDataClientMessage> QualityControlDatas { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static GetQCDataByIdResult Convert(Message message) => message as GetQCDataByIdResult;
    }
}
