using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// Outcome of a sign-in; Succeed names the same value as Success, AccountNameIsIncorrect as
    /// AccountNameNotExist and PasswordIsIncorrect as AccountNamePasswordNotCorrect (the login
    /// pages read the first names, the sign-in service answers with the second).
    /// </summary>
    public enum LoginStatus
    {
        /// <summary>Unknown.</summary>
        Unknown,

        /// <summary>Success.</summary>
        Success,

        /// <summary>Succeed .</summary>
        Succeed = Success,

        /// <summary>Unknown error.</summary>
        UnknownError,

        /// <summary>Account name not exist.</summary>
        AccountNameNotExist,

        /// <summary>Same as <see cref="AccountNameNotExist"/>.</summary>
        AccountNameIsIncorrect = AccountNameNotExist,

        /// <summary>Account name password not correct.</summary>
        AccountNamePasswordNotCorrect,

        /// <summary>Same as <see cref="AccountNamePasswordNotCorrect"/>.</summary>
        PasswordIsIncorrect = AccountNamePasswordNotCorrect,

        /// <summary>Password or account error.</summary>
        PasswordOrAccountError,

        /// <summary>Password expirated.</summary>
        PasswordExpirated,

        /// <summary>Account suspended.</summary>
        AccountSuspended,

        /// <summary>Account has no features.</summary>
        AccountHasNoFeatures,

        /// <summary>Insufficient permissions.</summary>
        InsufficientPermissions,

        /// <summary>Do not login again.</summary>
        DoNotLoginAgain,

        /// <summary>Version too low.</summary>
        VersionTooLow,

        /// <summary>Wrong verify code.</summary>
        WrongVerifyCode,

        /// <summary>Login timeout.</summary>
        LoginTimeout,

        /// <summary>Off line successful.</summary>
        OffLineSuccessful,

        /// <summary>Off line profiles is null.</summary>
        OffLineProfilesIsNull,
    }
}
