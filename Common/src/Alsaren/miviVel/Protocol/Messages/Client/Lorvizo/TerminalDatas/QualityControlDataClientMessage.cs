using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// One account's quality-control score of an exam data.
    /// </summary>
    public class QualityControlDataClientMessage
    {
        /// <summary>The scoring account's id.</summary>
        public string ControlPersonId { get; set; }

        /// <summary>The scoring account's name.</summary>
        public string ControlPersonName { get; set; }

        /// <summary>When it was scored (UTC).</summary>
        public DateTime ControlTime { get; set; }

        /// <summary>The opinion.</summary>
        public string Opinion { get; set; }

        /// <summary>The total score.</summary>
        public double Score { get; set; }

        /// <summary>The five items' scores, in their order.</summary>
        public List<QualityControlScoreItemClientMessage> ScoreItems { get; set; }
    }
}
