using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Storage
{
    /// <summary>
    /// Asks the storage server for a block of a stored file.
    /// </summary>
    public class DownloadStorageFileRequest : Message
    {
        /// <summary>File token.</summary>
        public string FileToken { get; set; }

        /// <summary>File position.</summary>
        public long FilePosition { get; set; }

        /// <summary>Block size.</summary>
        public int BlockSize { get; set; }
    }
}
