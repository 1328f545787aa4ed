using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Storage.Upload
{
    /// <summary>
    /// Where the server says uploaded files go.
    /// </summary>
    public class StorageInfo
    {
        /// <summary>The kind of storage.</summary>
        public string StorageType { get; set; }

        /// <summary>The storage's address.</summary>
        public string Url { get; set; }

        /// <summary>The storage's settings.</summary>
        public string Config { get; set; }

        /// <summary>The addresses of the storage's nodes.</summary>
        public List<string> StorageNodeItems { get; set; } = new List<string>();

        /// <summary>The type and address.</summary>
        public override string ToString()
        {
            return StorageType + " " + Url;
        }
    }
}
