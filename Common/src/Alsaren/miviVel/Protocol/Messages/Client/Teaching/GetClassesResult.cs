using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Teaching
{
    /// <summary>
    /// One page of classes.
    /// </summary>
    public class GetClassesResult : Message
    {
        /// <summary>The classes.</summary>
        public List<ClassMessage> Classes { get; set; } = new List<ClassMessage>();

        /// <summary>
        /// The message as a GetClassesResult, or null when it is another message.
        /// </summary>
        public static GetClassesResult Convert(Message message)
        {
            return message as GetClassesResult;
        }
    }
}
