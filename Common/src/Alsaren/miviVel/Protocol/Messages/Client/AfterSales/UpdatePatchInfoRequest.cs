using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Changes a patch's details.
    /// </summary>
    public class UpdatePatchInfoRequest : Message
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

        /// <summary>Is sonopost.</summary>
        public bool IsSonopost { get; set; }
    }
}
