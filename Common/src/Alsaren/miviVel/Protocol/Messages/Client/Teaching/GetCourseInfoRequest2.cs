using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Teaching
{
    /// <summary>
    /// Lists one page of online courses.
    /// </summary>
    public class GetCourseInfoRequest2 : ClientRequestMessage
    {
        /// <summary>Words in the name.</summary>
        public string Keyword { get; set; }

        /// <summary>The page, from 0.</summary>
        public int PageIndex { get; set; }

        /// <summary>Courses per page.</summary>
        public int PageSize { get; set; }
    }
}
