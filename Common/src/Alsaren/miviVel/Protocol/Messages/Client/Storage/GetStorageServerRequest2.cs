using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// Asks for the storage server's address.
    /// </summary>
    public class GetStorageServerRequest2 : ClientRequestMessage
    {
    }
}
