using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// The name asked about is taken.
    /// </summary>
    public class DuplicatedNameResult : Message
    {
        /// <summary>The message as this kind, or null.</summary>
        public static DuplicatedNameResult Convert(Message message) => message as DuplicatedNameResult;
    }
}
