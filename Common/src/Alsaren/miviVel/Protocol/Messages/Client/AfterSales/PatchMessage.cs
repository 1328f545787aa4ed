using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// A patch as the server lists it.
    /// </summary>
    public class PatchMessage
    {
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

        /// <summary>Is sonopost.</summary>
        public bool IsSonopost { get; set; }

        /// <summary>Sonopost verson.</summary>
        public string SonopostVerson { get; set; }
    }
}
