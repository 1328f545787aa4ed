namespace Alsaren.miviVel.Protocol.Messages.Client.Community
{
    /// <summary>
    /// Lists the groups (chat tables) the account belongs to, with their members.
    /// </summary>
    public class FindGroupsRequest : ClientRequestMessage
    {
    }
}
