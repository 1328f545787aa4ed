using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Removes patches.
    /// </summary>
    public class RemovePatchRequest : Message
    {
        /// <summary>Patch ids.</summary>
        public string[] PatchIds { get; set; }
    }
}
