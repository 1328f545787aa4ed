using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// The storage server's address (host:port).
    /// </summary>
    public class GetStorageServerResult2 : Message
    {
        /// <summary>Server url.</summary>
        public string ServerUrl { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static GetStorageServerResult2 Convert(Message message) => message as GetStorageServerResult2;
    }
}
