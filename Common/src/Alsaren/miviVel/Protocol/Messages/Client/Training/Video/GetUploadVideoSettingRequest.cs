using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// Asks which video storage the uploads go to.
    /// </summary>
    public class GetUploadVideoSettingRequest : ClientRequestMessage
    {
    }
}
