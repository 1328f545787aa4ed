using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Detail of a task's progress.
    /// </summary>
    public enum DetailType
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Downloading.</summary>
        Downloading,

        /// <summary>Installing.</summary>
        Installing,

        /// <summary>Uploading.</summary>
        Uploading,

        /// <summary>Cancelled.</summary>
        Cancelled,

        /// <summary>Failed.</summary>
        Failed,

        /// <summary>Completed.</summary>
        Completed,
    }
}
