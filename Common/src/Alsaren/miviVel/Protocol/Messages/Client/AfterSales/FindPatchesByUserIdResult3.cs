using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// The patches found.
    /// </summary>
    public class FindPatchesByUserIdResult3 : Message
    {
        /// <summary>The patches.</summary>
        public List<PatchMessage> Patches { get; set; } = new List<PatchMessage>();

        /// <summary>The message as this kind, or null.</summary>
        public static FindPatchesByUserIdResult3 Convert(Message message) => message as FindPatchesByUserIdResult3;
    }
}
