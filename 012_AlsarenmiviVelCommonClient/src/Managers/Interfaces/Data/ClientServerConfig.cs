using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The servers the client can use.
    /// </summary>
    public class ClientServerConfig
    {
        /// <summary>The server used by default.</summary>
        public ServerUrlInfo DedaultServerUrl { get; set; }
    }
}
