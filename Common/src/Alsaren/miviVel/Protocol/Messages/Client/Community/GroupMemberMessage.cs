namespace Alsaren.miviVel.Protocol.Messages.Client.Community
{
    /// <summary>
    /// A member of a group (or a course guest).
    /// </summary>
    public class GroupMemberMessage
    {
        /// <summary>Member id.</summary>
        public string MemberId { get; set; }

        /// <summary>Member name.</summary>
        public string MemberName { get; set; }
    }
}
