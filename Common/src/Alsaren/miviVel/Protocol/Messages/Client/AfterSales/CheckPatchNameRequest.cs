using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Asks whether a patch name is taken.
    /// </summary>
    public class CheckPatchNameRequest : Message
    {
        /// <summary>Patch name.</summary>
        public string PatchName { get; set; }
    }
}
