using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Registers an uploaded patch.
    /// </summary>
    public class NewPatchRequest3 : Message
    {
        /// <summary>Create user id.</summary>
        public string CreateUserId { get; set; }

        /// <summary>Patch name.</summary>
        public string PatchName { get; set; }

        /// <summary>Min version.</summary>
        public string MinVersion { get; set; }

        /// <summary>Max version.</summary>
        public string MaxVersion { get; set; }

        /// <summary>Description.</summary>
        public string Description { get; set; }

        /// <summary>File tokens.</summary>
        public List<string> FileTokens { get; set; }

        /// <summary>Size.</summary>
        public long Size { get; set; }

        /// <summary>Is sonopost.</summary>
        public bool IsSonopost { get; set; }

        /// <summary>Sonopost verson.</summary>
        public string SonopostVerson { get; set; }
    }
}
