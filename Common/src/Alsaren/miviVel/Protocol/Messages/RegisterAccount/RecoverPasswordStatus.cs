using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// Outcome of a password recovery step.
    /// </summary>
    public enum RecoverPasswordStatus
    {
        /// <summary>Success.</summary>
        Success,

        /// <summary>Unknown error.</summary>
        UnknownError,

        /// <summary>Connect server error.</summary>
        ConnectServerError,

        /// <summary>Account not exist.</summary>
        AccountNotExist,

        /// <summary>Wrong verify code.</summary>
        WrongVerifyCode,
    }
}
