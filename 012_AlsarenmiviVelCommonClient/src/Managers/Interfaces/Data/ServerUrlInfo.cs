using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A server's address.
    /// </summary>
    public class ServerUrlInfo
    {
        /// <summary>host:port.</summary>
        public string ServerAddress { get; set; }
    }
}
