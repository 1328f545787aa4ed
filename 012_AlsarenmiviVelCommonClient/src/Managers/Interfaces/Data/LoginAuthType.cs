using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// How an account signs in.
    /// </summary>
    public enum LoginAuthType
    {
        /// <summary>Password.</summary>
        Password,

        /// <summary>Verify code.</summary>
        VerifyCode,
    }
}
