using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.RegisterAccount;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.IUS.Common.Network.Leaf;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Outcome of a sign-in.
    /// </summary>
    public class LoginArgs : EventArgs
    {
        /// <summary>Creates the outcome.</summary>
        public LoginArgs(bool isOffline, LoginStatus status) { IsOffline = isOffline; Status = status; }

        /// <summary>Whether it was an offline sign-in.</summary>
        public bool IsOffline { get; }

        /// <summary>The sign-in's status.</summary>
        public LoginStatus Status { get; }
    }
}
