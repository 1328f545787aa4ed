using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// Lists one page of the users who paid for a video.
    /// </summary>
    public class FindVideoPaidUsersRequest : ClientRequestMessage
    {
        /// <summary>The video's id.</summary>
        public string Id { get; set; }

        /// <summary>Words in the user's names.</summary>
        public string Keyword { get; set; }

        /// <summary>The page, from 0.</summary>
        public int PageIndex { get; set; }

        /// <summary>Users per page.</summary>
        public int PageSize { get; set; }
    }
}
