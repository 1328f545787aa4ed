using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// Outcome of a registration step.
    /// </summary>
    public enum RegistAccountStatus
    {
        /// <summary>Success.</summary>
        Success,

        /// <summary>Unknown error.</summary>
        UnknownError,

        /// <summary>Connect server fail.</summary>
        ConnectServerFail,

        /// <summary>Account exists.</summary>
        AccountExists,

        /// <summary>Wrong verify code.</summary>
        WrongVerifyCode,

        /// <summary>Verify code send failed.</summary>
        VerifyCodeSendFailed,
    }
}
