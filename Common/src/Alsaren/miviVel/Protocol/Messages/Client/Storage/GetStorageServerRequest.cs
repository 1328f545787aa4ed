using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// Asks the address of the storage server for videos.
    /// </summary>
    public class GetStorageServerRequest : ClientRequestMessage
    {
    }
}
