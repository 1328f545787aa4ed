using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Runs a maintenance script on a terminal.
    /// </summary>
    public class RunScriptRequest : Message
    {
        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }

        /// <summary>Script version.</summary>
        public string ScriptVersion { get; set; }

        /// <summary>Remote maintenance type.</summary>
        public RemoteMaintenanceType RemoteMaintenanceType { get; set; }

        /// <summary>Parameters.</summary>
        public IEnumerable<AdditionParameterMessage> Parameters { get; set; }
    }
}
