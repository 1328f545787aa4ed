using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Teaching
{
    /// <summary>
    /// The guests of a course.
    /// </summary>
    public class FindCourseGuestsResult : Message
    {
        /// <summary>The guests.</summary>
        public List<Community.GroupMemberMessage> Guests { get; set; } = new List<Community.GroupMemberMessage>();
    }
}
