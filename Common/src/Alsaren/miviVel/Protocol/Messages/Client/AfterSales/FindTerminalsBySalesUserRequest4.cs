using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Lists the terminals an after-sales user serves.
    /// </summary>
    public class FindTerminalsBySalesUserRequest4 : Message
    {
        /// <summary>User id.</summary>
        public string UserId { get; set; }
    }
}
