using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Teaching
{
    /// <summary>
    /// Lists one page of a teacher's classes.
    /// </summary>
    public class GetClassesRequest : ClientRequestMessage
    {
        /// <summary>Words in the name.</summary>
        public string Keyword { get; set; }

        /// <summary>The page, from 0.</summary>
        public int PageIndex { get; set; }

        /// <summary>Classes per page.</summary>
        public int PageSize { get; set; }

        /// <summary>The teacher.</summary>
        public string TeacherId { get; set; }
    }
}
