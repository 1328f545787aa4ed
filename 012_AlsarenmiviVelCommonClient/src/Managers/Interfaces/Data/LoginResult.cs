using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// What a sign-in's status means to the login page.
    /// </summary>
    public enum LoginResult
    {
        /// <summary>Unknown.</summary>
        Unknown,

        /// <summary>Success.</summary>
        Success,

        /// <summary>Wrong account.</summary>
        WrongAccount,

        /// <summary>Wrong password.</summary>
        WrongPassword,

        /// <summary>Duplicate login.</summary>
        DuplicateLogin,

        /// <summary>Apply info not confirm.</summary>
        ApplyInfoNotConfirm,

        /// <summary>Connect server failed.</summary>
        ConnectServerFailed,

        /// <summary>Connection tmeout.</summary>
        ConnectionTmeout,
    }
}
