using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales
{
    /// <summary>
    /// A patch in the patch library.
    /// </summary>
    public class PatchInfo
    {
        /// <summary>Creates an empty patch (to upload).</summary>
        public PatchInfo() { }

        /// <summary>Creates a listed patch.</summary>
        public PatchInfo(string id, string patchName, string minVersion, string maxVersion, string description, DateTime createTime, long size, string fileToken, bool isSonopost, string sonopostVerson)
        {
            Id = id;
            PatchName = patchName;
            MinVersion = minVersion;
            MaxVersion = maxVersion;
            Description = description;
            CreateTime = createTime;
            Size = size;
            FileToken = fileToken;
            IsSonopost = isSonopost;
            SonopostVerson = sonopostVerson;
        }

        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Patch name.</summary>
        public string PatchName { get; set; }

        /// <summary>Min version.</summary>
        public string MinVersion { get; set; }

        /// <summary>Max version.</summary>
        public string MaxVersion { get; set; }

        /// <summary>Description.</summary>
        public string Description { get; set; }

        /// <summary>Create time.</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>Size.</summary>
        public long Size { get; set; }

        /// <summary>File token.</summary>
        public string FileToken { get; set; }

        /// <summary>The local file to upload.</summary>
        public string FilePath { get; set; }

        /// <summary>Is sonopost.</summary>
        public bool IsSonopost { get; set; }

        /// <summary>Sonopost verson.</summary>
        public string SonopostVerson { get; set; }

        /// <summary>The highest version the patch brings, as a number.</summary>
        public long Version => VersionNumber.Parse(MaxVersion);
    }
}
