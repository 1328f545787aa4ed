using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Report
{
    /// <summary>
    /// The custom tag trees.
    /// </summary>
    public class GetCustomTagTreesResult : Message
    {
        /// <summary>The trees.</summary>
        public List<CustomTagTreeMessage> Trees { get; set; } = new List<CustomTagTreeMessage>();

        /// <summary>The message as this kind, or null.</summary>
        public static GetCustomTagTreesResult Convert(Message message) => message as GetCustomTagTreesResult;
    }
}
