using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Login
{
    /// <summary>
    /// Asks how an account signs in.
    /// </summary>
    public class GetUserLoginAuthTypeRequest : Message
    {
        /// <summary>Account name.</summary>
        public string AccountName { get; set; }
    }
}
