using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// What happened to a member.
    /// </summary>
    public enum ClientMessageOperationType
    {
        /// <summary>Add.</summary>
        Add,

        /// <summary>Delete.</summary>
        Delete,

        /// <summary>Update.</summary>
        Update,
    }
}
