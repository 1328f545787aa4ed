using System;
using System.Linq;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The account profiles saved on this machine (stored by the local data manager).
    /// </summary>
    public class AccountProfileConfig
    {
        /// <summary>
        /// The saved profiles.
        /// </summary>
        public AccountProfileItem AccountProfileItem { get; set; } = new AccountProfileItem();

        /// <summary>
        /// Adds the account's profile, or updates it, and marks it as the last signed in. A
        /// password is kept only when it is to be remembered.
        /// </summary>
        public void AddOrUpate(int processId, string accountId, string accountName, string password,
            bool rememberPassword, bool autoLogin, string clientId, bool isPasswordExpirated)
        {
            var profile = AccountProfileItem.Profiles.FirstOrDefault(p => p.AccountId == accountId);
            if (profile == null)
            {
                profile = new AccountProfile { AccountId = accountId };
                AccountProfileItem.Profiles.Add(profile);
            }
            profile.ProcessId = processId;
            profile.AccountName = accountName;
            profile.AccountPassord = rememberPassword ? password : string.Empty;
            profile.IsRememberPassword = rememberPassword;
            profile.AutoLogin = autoLogin;
            profile.ClientId = clientId;
            profile.IsPasswordExpirated = isPasswordExpirated;
            profile.LoginTime = DateTime.Now;
            AccountProfileItem.ClientId = clientId;
        }

        /// <summary>
        /// Forgets the account's profile.
        /// </summary>
        public void Remove(string accountId)
        {
            AccountProfileItem.Profiles.RemoveAll(p => p.AccountId == accountId);
        }
    }
}
