namespace Alsaren.miviVel.Protocol.Messages.Client.Community
{
    /// <summary>
    /// Leaves a group; the answer is a ResultMessage (CCR.OK when the account was in it).
    /// </summary>
    public class DeleteGroupRequest : ClientRequestMessage
    {
        /// <summary>Group id.</summary>
        public string GroupId { get; set; }
    }
}
