using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// A task's progress on a terminal.
    /// </summary>
    public class ProcessNotification : Message
    {
        /// <summary>Sender id.</summary>
        public string SenderId { get; set; }

        /// <summary>Run task type.</summary>
        public TaskType RunTaskType { get; set; }

        /// <summary>Run task status.</summary>
        public TaskStatus RunTaskStatus { get; set; }

        /// <summary>Detail.</summary>
        public DetailType Detail { get; set; }

        /// <summary>Percent.</summary>
        public int Percent { get; set; }

        /// <summary>File token.</summary>
        public string FileToken { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static ProcessNotification Convert(Message message) => message as ProcessNotification;
    }
}
