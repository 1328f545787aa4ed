using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Lists the patches, filtered by a keyword.
    /// </summary>
    public class FindPatchesByUserIdRequest3 : Message
    {
        /// <summary>User id.</summary>
        public string UserId { get; set; }

        /// <summary>Keyword.</summary>
        public string Keyword { get; set; }
    }
}
