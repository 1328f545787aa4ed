using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.AfterSales.SystemState;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.RemoteControl
{
    /// <summary>
    /// A remote control command was executed.
    /// </summary>
    public class CommandExectuedArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public CommandExectuedArgs(string terminalId, string command)
        {
            TerminalId = terminalId;
            Command = command;
        }

        /// <summary>Terminal id.</summary>
        public string TerminalId { get; }

        /// <summary>Command.</summary>
        public string Command { get; }
    }
}
