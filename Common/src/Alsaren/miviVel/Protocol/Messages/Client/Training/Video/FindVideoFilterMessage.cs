using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// A search of the video list.
    /// </summary>
    public class FindVideoFilterMessage : Message
    {
        /// <summary>Words in the title.</summary>
        public string Keyword { get; set; }

        /// <summary>The page, from 0.</summary>
        public int PageIndex { get; set; }

        /// <summary>Videos per page.</summary>
        public int PageSize { get; set; }
    }
}
