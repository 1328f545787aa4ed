using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Account
{
    /// <summary>
    /// Changes the signed-in account's details.
    /// </summary>
    public class ChangeAccountInfoRequest : ClientRequestMessage
    {
        /// <summary>Nick name.</summary>
        public string NickName { get; set; }

        /// <summary>"country|province|city" keys.</summary>
        public string Region { get; set; }

        /// <summary>Hospital.</summary>
        public string Hospital { get; set; }

        /// <summary>Department.</summary>
        public string Department { get; set; }
    }
}
