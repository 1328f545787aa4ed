using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// Adds an account's quality-control score of an exam data.
    /// </summary>
    public class AddQualityControlDataRequest : ClientRequestMessage
    {
        /// <summary>The exam data.</summary>
        public string ExamDataId { get; set; }

        /// <summary>The scoring account.</summary>
        public string AccountId { get; set; }

        /// <summary>The opinion.</summary>
        public string Opinion { get; set; }

        /// <summary>The five items' scores.</summary>
        public List<QualityControlScoreItemClientMessage> ScoreItems { get; set; }
    }
}
