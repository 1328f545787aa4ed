using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// Asks for a password recovery code to be sent to an account's phone or mail address.
    /// </summary>
    public class SendRecoverPasswordVerifyCodeRequest : Message
    {
        /// <summary>The phone number or mail address.</summary>
        public string RegistInfo { get; set; }

        /// <summary>Category.</summary>
        public RegistCategory Category { get; set; }

        /// <summary>Language.</summary>
        public string Language { get; set; }
    }
}
