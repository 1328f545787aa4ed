using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Pushes a patch to terminals.
    /// </summary>
    public class PushPatchByNameRequest : Message
    {
        /// <summary>Terminal ids.</summary>
        public List<string> TerminalIds { get; set; }

        /// <summary>File token.</summary>
        public string FileToken { get; set; }

        /// <summary>Patch name.</summary>
        public string PatchName { get; set; }
    }
}
