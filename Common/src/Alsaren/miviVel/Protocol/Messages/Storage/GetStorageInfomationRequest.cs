using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Storage
{
    /// <summary>
    /// Asks where uploaded files are stored.
    /// </summary>
    public class GetStorageInfomationRequest : ClientRequestMessage
    {
    }
}
