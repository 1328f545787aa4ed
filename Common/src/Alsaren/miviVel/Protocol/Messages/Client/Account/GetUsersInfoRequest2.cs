using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Account
{
    /// <summary>
    /// Lists one page of users.
    /// </summary>
    public class GetUsersInfoRequest2 : ClientRequestMessage
    {
        /// <summary>Words in the name.</summary>
        public string Keyword { get; set; }

        /// <summary>The page, from 0.</summary>
        public int PageIndex { get; set; }

        /// <summary>Users per page.</summary>
        public int PageSize { get; set; }
    }
}
