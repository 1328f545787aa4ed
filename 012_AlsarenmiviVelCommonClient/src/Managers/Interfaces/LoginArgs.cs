/*
 * Carries the outcome of a sign-in as event data: whether it was offline, and the raw status. From
 * that status it derives the coarser result that the login page acts on. The result is worked out
 * on every read, so it always follows LoginStatus.
 */
using System;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Outcome of a sign-in.
    /// </summary>
    public class LoginArgs : EventArgs
    {
        /// <summary>
        /// Creates the outcome.
        /// </summary>
        public LoginArgs(bool isOffLine, LoginStatus loginStatus)
        {
            IsOffLine = isOffLine;
            LoginStatus = loginStatus;
        }

        /// <summary>Whether it was an offline sign-in.</summary>
        public bool IsOffLine { get; }

        /// <summary>The sign-in's status.</summary>
        public LoginStatus LoginStatus { get; }

        /// <summary>
        /// What the status means to the login page.
        /// </summary>
        public LoginResult LoginResult
        {
            get
            {
                // Several statuses fold into one result. For example,
                // AccountNamePasswordNotCorrect and PasswordOrAccountError both give
                // WrongPassword, so the page cannot tell them apart.
                switch (LoginStatus)
                {
                    case LoginStatus.Success:
                    case LoginStatus.OffLineSuccessful:
                        return LoginResult.Success;
                    case LoginStatus.AccountNameNotExist:
                        return LoginResult.WrongAccount;
                    case LoginStatus.AccountNamePasswordNotCorrect:
                    case LoginStatus.PasswordOrAccountError:
                        return LoginResult.WrongPassword;
                    case LoginStatus.DoNotLoginAgain:
                        return LoginResult.DuplicateLogin;
                    // Suspended accounts, accounts with no features and insufficient permissions
                    // all give the same ApplyInfoNotConfirm result.
                    case LoginStatus.AccountSuspended:
                    case LoginStatus.AccountHasNoFeatures:
                    case LoginStatus.InsufficientPermissions:
                        return LoginResult.ApplyInfoNotConfirm;
                    case LoginStatus.LoginTimeout:
                        return LoginResult.ConnectionTmeout;
                    // Any status not listed above yields Unknown rather than throwing.
                    default:
                        return LoginResult.Unknown;
                }
            }
        }
    }
}
