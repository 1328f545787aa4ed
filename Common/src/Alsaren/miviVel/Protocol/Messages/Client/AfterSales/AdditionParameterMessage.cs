using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// A name and value given to a remote script.
    /// </summary>
    public class AdditionParameterMessage
    {
        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>Value.</summary>
        public string Value { get; set; }
    }
}
