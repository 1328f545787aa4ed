using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// Lists the video categories.
    /// </summary>
    public class FindAllVideoCategoriesRequest : ClientRequestMessage
    {
    }
}
