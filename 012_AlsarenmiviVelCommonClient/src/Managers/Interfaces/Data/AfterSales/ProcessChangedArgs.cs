/*
 * Event data for the progress of a task on a terminal: the terminal, the task type, its status, a
 * detail kind, a percent and a file token. All six values are set once by the constructor and
 * exposed through get-only properties, so they stay as raised for every handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales
{
    /// <summary>
    /// A task on a terminal progressed.
    /// </summary>
    public class ProcessChangedArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public ProcessChangedArgs(string terminalId, TaskType taskType, System.Threading.Tasks.TaskStatus taskStatus, DetailType detail, int percent, string fileToken)
        {
            TerminalId = terminalId;
            TaskType = taskType;
            // The framework's task-state enum, named in full both here and in the property's type.
            TaskStatus = taskStatus;
            Detail = detail;
            // Stored as passed, with no clamp to a 0 to 100 range, so handlers get whatever number
            // the raiser sent.
            Percent = percent;
            FileToken = fileToken;
        }

        /// <summary>Terminal id.</summary>
        public string TerminalId { get; }

        /// <summary>Task type.</summary>
        public TaskType TaskType { get; }

        /// <summary>Task status.</summary>
        public System.Threading.Tasks.TaskStatus TaskStatus { get; }

        /// <summary>Detail.</summary>
        public DetailType Detail { get; }

        /// <summary>Percent.</summary>
        public int Percent { get; }

        /// <summary>File token.</summary>
        public string FileToken { get; }
    }
}
