using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// Sets a new password, with a recovery code (or, for an expired password, without).
    /// </summary>
    public class RecoverPasswordRequest : Message
    {
        /// <summary>The phone number, mail address or account name.</summary>
        public string RegistInfo { get; set; }

        /// <summary>The recovery code; empty for an expired password.</summary>
        public string VerifyCode { get; set; }

        /// <summary>Password.</summary>
        public string Password { get; set; }

        /// <summary>Category.</summary>
        public RegistCategory Category { get; set; }
    }
}
