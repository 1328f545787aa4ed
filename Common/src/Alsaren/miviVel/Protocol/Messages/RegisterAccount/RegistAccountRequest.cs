using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// Registers an account with its verification code.
    /// </summary>
    public class RegistAccountRequest : Message
    {
        /// <summary>The phone number or mail address.</summary>
        public string RegistInfo { get; set; }

        /// <summary>Verify code.</summary>
        public string VerifyCode { get; set; }

        /// <summary>User name.</summary>
        public string UserName { get; set; }

        /// <summary>Password.</summary>
        public string Password { get; set; }

        /// <summary>Category.</summary>
        public RegistCategory Category { get; set; }
    }
}
