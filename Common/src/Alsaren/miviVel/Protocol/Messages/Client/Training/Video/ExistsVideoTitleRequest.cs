using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// Asks whether a title is taken.
    /// </summary>
    public class ExistsVideoTitleRequest : ClientRequestMessage
    {
        /// <summary>The title.</summary>
        public string Title { get; set; }
    }
}
