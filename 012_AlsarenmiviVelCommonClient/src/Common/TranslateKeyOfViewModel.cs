using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Common
{
    /// <summary>
    /// The translation keys of the login page's texts (their names are the keys).
    /// </summary>
    public enum TranslateKeyOfViewModel
    {
        /// <summary>Cancel.</summary>
        Cancel,

        /// <summary>Client is locked.</summary>
        ClientIsLocked,

        /// <summary>Continue visitor login.</summary>
        ContinueVisitorLogin,

        /// <summary>Countdown of current account locked.</summary>
        CountdownOfCurrentAccountLocked,

        /// <summary>Fix network setting.</summary>
        FixNetworkSetting,

        /// <summary>Flushdns.</summary>
        Flushdns,

        /// <summary>Get verify code.</summary>
        GetVerifyCode,

        /// <summary>Hint of agree privacy policy.</summary>
        HintOfAgreePrivacyPolicy,

        /// <summary>Login.</summary>
        Login,

        /// <summary>Max visitor.</summary>
        MaxVisitor,

        /// <summary>Operation failed.</summary>
        OperationFailed,

        /// <summary>Operation succeed.</summary>
        OperationSucceed,

        /// <summary>Password error.</summary>
        PasswordError,

        /// <summary>Password visible.</summary>
        PasswordVisible,

        /// <summary>Prompt.</summary>
        Prompt,

        /// <summary>Recover password.</summary>
        RecoverPassword,

        /// <summary>Register.</summary>
        Register,

        /// <summary>Remove account profile.</summary>
        RemoveAccountProfile,

        /// <summary>Retry after seconds.</summary>
        RetryAfterSeconds,

        /// <summary>Server.</summary>
        Server,

        /// <summary>Successed to send the verification code.</summary>
        SuccessedToSendTheVerificationCode,

        /// <summary>The current account is locked.</summary>
        TheCurrentAccountIsLocked,

        /// <summary>The verificaty code cannot be empty.</summary>
        TheVerificatyCodeCannotBeEmpty,

        /// <summary>Visitor login.</summary>
        VisitorLogin,

        /// <summary>Visitor login prompt.</summary>
        VisitorLoginPrompt,
    }
}
