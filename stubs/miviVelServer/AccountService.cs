// Part of the server stand-in: the sign-in service is a plain stand-in (a real sign-in service is
// not rebuilt). It knows the accounts the server was started with and the ones registered since;
// every verification code it "sends" is the fixed VerifyCode, printed on its console. It keeps the
// connection of each account's session, to push the notifications the clients handle.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Client;
using Alsaren.miviVel.Protocol.Messages.Client.Account;
using Alsaren.miviVel.Protocol.Messages.Client.Login;
using Alsaren.miviVel.Protocol.Messages.Client.Storage;
using Alsaren.miviVel.Protocol.Messages.Login;
using Alsaren.miviVel.Protocol.Messages.RegisterAccount;

namespace miviVelServer
{
    /// <summary>
    /// Answers the sign-in, sign-off, registration and password recovery messages. A sign-in of an
    /// account that is signed in on another connection tells that connection it was replaced, and a
    /// password recovery tells the account's signed-in connection its password changed.
    /// </summary>
    public static class AccountService
    {
        /// <summary>
        /// The verification code every registration and recovery step expects.
        /// </summary>
        public const string VerifyCode = "246810";

        private class Account
        {
            public string Id;
            public string Name;
            public string Password;
        }

        /// <summary>
        /// Adds the account handlers; <paramref name="accounts"/> are "name:password" pairs.
        /// <paramref name="signedIn"/>, when given, learns of each successful sign-in (account name
        /// and the answer sent), so other services can check the sessions it opened.
        /// </summary>
        public static void Register(ServerLeaf server, string[] accounts, Action<string, LoginResult2> signedIn = null)
        {
            var byName = new ConcurrentDictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in accounts.Select(a => a.Split(new[] { ':' }, 2)).Where(p => p.Length == 2))
            {
                byName[pair[0]] = new Account { Id = Guid.NewGuid().ToString("N"), Name = pair[0], Password = pair[1] };
            }
            Console.WriteLine($"sign-in stand-in: {byName.Count} account(s); verification code {VerifyCode}");
            var sessions = new ConcurrentDictionary<string, LeafConnection>();

            // This service issues no free-login tokens, so a ClientLoginRequest3's token is never
            // taken in place of the password.
            server.Handle<ClientLoginRequest3>((r, c) => Login(byName, r.Name, r.Password, signedIn, sessions, c));
            server.Handle<ClientLoginRequest2>((r, c) => Login(byName, r.Name, r.Password, signedIn, sessions, c));
            server.Handle<VisitorLoginRequest>(r => new LoginResult2 { Status = LoginStatus.Success, AccountId = "visitor-" + Guid.NewGuid().ToString("N"), AccountSessionId = Guid.NewGuid().ToString("N") });
            server.Handle<ScanLoginRequest>(r =>
            {
                var account = r.UniqueCode == VerifyCode ? byName.Values.FirstOrDefault() : null;
                return new ScanLoginResult { Success = account != null, AccountId = account?.Id, AccountName = account?.Name };
            });
            server.Handle<ClientLogoffRequest>(r =>
            {
                sessions.TryRemove(r.AccountData?.AccountId ?? string.Empty, out _);
                return new LogoffResult { Status = LogoffStatus.Success };
            });
            server.Handle<GetUserLoginAuthTypeRequest>(r => new GetUserLoginAuthTypeResult { NeedVerifyCode = false, Phone = string.Empty });
            server.Handle<GetAuthorizationRequest>(r => new GetAuthorizationResult
            {
                Authorization = byName.Values.Any(a => a.Id == r.AccountData?.AccountId) ? "Bearer " + r.AccountData.AccountId : string.Empty,
            });
            server.Handle<GetTowFactorVerifyCodeRequest>(r => byName.ContainsKey(r.AccountName ?? string.Empty) ? Sent(r.AccountName, CCR.OK) : CCR.Failed);
            server.Handle<ChangeAccountInfoRequest>(r => byName.Values.Any(a => a.Id == r.AccountData?.AccountId) ? CCR.OK : CCR.Failed);
            server.Handle<SendVerifyCodeRequest>(r => new RegistAccountResult
            {
                Status = byName.ContainsKey(r.RegistInfo) ? RegistAccountStatus.AccountExists : Sent(r.RegistInfo, RegistAccountStatus.Success),
            });
            server.Handle<RegistAccountRequest>(r =>
            {
                if (r.VerifyCode != VerifyCode)
                {
                    return new RegistAccountResult { Status = RegistAccountStatus.WrongVerifyCode };
                }
                var account = new Account { Id = Guid.NewGuid().ToString("N"), Name = r.UserName, Password = r.Password };
                if (byName.ContainsKey(r.UserName) || !byName.TryAdd(r.RegistInfo, account))
                {
                    return new RegistAccountResult { Status = RegistAccountStatus.AccountExists };
                }
                byName[r.UserName] = account;
                return new RegistAccountResult { Status = RegistAccountStatus.Success };
            });
            server.Handle<SendRecoverPasswordVerifyCodeRequest>(r => new RecoverPasswordResult
            {
                Status = byName.ContainsKey(r.RegistInfo) ? Sent(r.RegistInfo, RecoverPasswordStatus.Success) : RecoverPasswordStatus.AccountNotExist,
            });
            server.Handle<RecoverPasswordRequest>((r, c) =>
            {
                if (!byName.TryGetValue(r.RegistInfo, out var account))
                {
                    return new RecoverPasswordResult { Status = RecoverPasswordStatus.AccountNotExist };
                }
                if (!string.IsNullOrEmpty(r.VerifyCode) && r.VerifyCode != VerifyCode)
                {
                    return new RecoverPasswordResult { Status = RecoverPasswordStatus.WrongVerifyCode };
                }
                account.Password = r.Password;
                Push(sessions, account.Id, c, new ChangeUserPasswordNotification { AccountId = account.Id });
                return new RecoverPasswordResult { Status = RecoverPasswordStatus.Success };
            });
        }

        private static LoginResult2 Login(ConcurrentDictionary<string, Account> byName, string name, string password, Action<string, LoginResult2> signedIn,
            ConcurrentDictionary<string, LeafConnection> sessions, LeafConnection connection)
        {
            if (name == null || !byName.TryGetValue(name, out var account))
            {
                return new LoginResult2 { Status = LoginStatus.AccountNameNotExist };
            }
            if (account.Password != password)
            {
                return new LoginResult2 { Status = LoginStatus.AccountNamePasswordNotCorrect };
            }
            var result = new LoginResult2 { Status = LoginStatus.Success, AccountId = account.Id, AccountSessionId = Guid.NewGuid().ToString("N") };
            signedIn?.Invoke(account.Name, result);
            Push(sessions, account.Id, connection, new ConnectionReplacedNotification { AccountId = account.Id });
            sessions[account.Id] = connection;
            return result;
        }

        /// <summary>
        /// Sends <paramref name="notification"/> (token id 0) to the account's signed-in connection
        /// when that is still open and is not <paramref name="connection"/>, the one asking.
        /// </summary>
        private static void Push(ConcurrentDictionary<string, LeafConnection> sessions, string accountId, LeafConnection connection, Message notification)
        {
            if (sessions.TryGetValue(accountId, out var earlier) && earlier != connection && earlier.IsOpen)
            {
                earlier.Write(0, notification);
            }
        }

        private static T Sent<T>(string registInfo, T status)
        {
            Console.WriteLine($"sign-in stand-in: verification code {VerifyCode} sent to {registInfo}");
            return status;
        }
    }
}
