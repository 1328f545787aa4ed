using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Kinds of task an after-sales user runs on a terminal.
    /// </summary>
    public enum TaskType
    {
        /// <summary>Push patch.</summary>
        PushPatch,

        /// <summary>Get log.</summary>
        GetLog,

        /// <summary>Excute api.</summary>
        ExcuteApi,

        /// <summary>Remote control.</summary>
        RemoteControl,
    }
}
