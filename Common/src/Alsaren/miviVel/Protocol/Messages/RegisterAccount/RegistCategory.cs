using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// Which registration service a request goes to.
    /// </summary>
    public enum RegistCategory
    {
        /// <summary>China.</summary>
        China,

        /// <summary>International.</summary>
        International,
    }
}
