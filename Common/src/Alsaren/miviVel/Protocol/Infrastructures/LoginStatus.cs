namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// The server's answer to a sign-in. Names the callers spell two ways share one value.
    /// </summary>
    public enum LoginStatus
    {
        /// <summary>Signed in.</summary>
        Success = 0,
        /// <summary>Same as <see cref="Success"/>.</summary>
        Succeed = Success,
        /// <summary>Failed for an unknown reason.</summary>
        UnknownError = 1,
        /// <summary>Same as <see cref="UnknownError"/>.</summary>
        Unknown = UnknownError,
        /// <summary>No such account.</summary>
        AccountNameIsIncorrect,
        /// <summary>The password is wrong.</summary>
        PasswordIsIncorrect,
        /// <summary>Account or password wrong.</summary>
        PasswordOrAccountError,
        /// <summary>The account may not sign in again.</summary>
        DoNotLoginAgain,
        /// <summary>The account's role may not use this program.</summary>
        InsufficientPermissions,
        /// <summary>The account has none of the features this program needs.</summary>
        AccountHasNoFeatures,
        /// <summary>No saved profile for an offline sign-in.</summary>
        OffLineProfilesIsNull,
        /// <summary>Signed in offline.</summary>
        OffLineSuccessful,
        /// <summary>No such account name.</summary>
        AccountNameNotExist,
        /// <summary>Account name and password do not match.</summary>
        AccountNamePasswordNotCorrect,
        /// <summary>The account is suspended.</summary>
        AccountSuspended,
        /// <summary>The server did not answer in time.</summary>
        LoginTimeout,
        /// <summary>The password has expired.</summary>
        PasswordExpirated,
        /// <summary>The client is older than the server accepts.</summary>
        VersionTooLow,
        /// <summary>The verification code is wrong.</summary>
        WrongVerifyCode
    }
}
