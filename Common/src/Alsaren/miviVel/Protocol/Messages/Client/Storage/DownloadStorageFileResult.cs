using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// A block of a stored file.
    /// </summary>
    public class DownloadStorageFileResult : Message
    {
        /// <summary>File data.</summary>
        public byte[] FileData { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static DownloadStorageFileResult Convert(Message message) => message as DownloadStorageFileResult;
    }
}
