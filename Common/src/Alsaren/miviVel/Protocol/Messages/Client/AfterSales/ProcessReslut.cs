using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// A task's progress (sent by a user to cancel a task).
    /// </summary>
    public class ProcessReslut : Message
    {
        /// <summary>Target id.</summary>
        public string TargetId { get; set; }

        /// <summary>Run task type.</summary>
        public TaskType RunTaskType { get; set; }

        /// <summary>Run task status.</summary>
        public TaskStatus RunTaskStatus { get; set; }

        /// <summary>Detail.</summary>
        public DetailType Detail { get; set; }

        /// <summary>Percent.</summary>
        public int Percent { get; set; }

        /// <summary>Source.</summary>
        public ProcessSource Source { get; set; }

        /// <summary>File token.</summary>
        public string FileToken { get; set; }
    }
}
