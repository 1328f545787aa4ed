using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Teaching
{
    /// <summary>
    /// One page of online courses.
    /// </summary>
    public class GetCourseInfoResult2 : Message
    {
        /// <summary>The courses.</summary>
        public List<Alsaren.miviVel.Protocol.Messages.Client.Account.ApplicationInfoMessage> Courses { get; set; } = new List<Alsaren.miviVel.Protocol.Messages.Client.Account.ApplicationInfoMessage>();

        /// <summary>
        /// The message as a GetCourseInfoResult2, or null when it is another message.
        /// </summary>
        public static GetCourseInfoResult2 Convert(Message message)
        {
            return message as GetCourseInfoResult2;
        }
    }
}
