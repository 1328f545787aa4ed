using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Chat
{
    /// <summary>
    /// Replaces wonderful cases by id.
    /// </summary>
    public class ModifyShareBestCaseRequest1 : Message
    {
        /// <summary>The cases.</summary>
        public List<ShareBestCaseMessage1> ShareBestCases { get; set; } = new List<ShareBestCaseMessage1>();
    }
}
