/*
 * Holds the saved accounts for one server address, together with a client id and a reference to
 * the account used last. AddOrUpate either appends a new AccountProfile or rewrites the matching
 * one in place, and in both cases makes it ProfileOfLastLogin. Remove drops an account and clears
 * that reference if it pointed there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace miviVel.Video.Management.Managers
{
    [DataContract]
    public  class AccountProfileItem
    {
        public AccountProfileItem(string serverAddress, AccountProfileConfig.AccountProfile profileOfLastLogin,string clientId)
        {
            this.ServerAddress = serverAddress;
            this.ProfileOfLastLogin = profileOfLastLogin;
            // The first profile is both the whole list and the last login, so right after
            // construction ProfileOfLastLogin refers to an entry in Profiles.
            Profiles = new List<AccountProfileConfig.AccountProfile>() { ProfileOfLastLogin };
            ClientId = clientId;
        }

        [DataMember]
        public string ClientId { get; private set; }
        [DataMember]
        public string ServerAddress { get; private set; }
        [DataMember]
        public List<AccountProfileConfig.AccountProfile> Profiles { get; private set; }
        [DataMember]
        public AccountProfileConfig.AccountProfile ProfileOfLastLogin { get; private set;  }

        /// <summary>
        /// Accounts are matched by AccountId only. A repeat call updates the password, process id,
        /// both flags and LoginTime, but keeps the AccountName stored the first time.
        /// </summary>
        public void AddOrUpate(int processId, string accountId, string accountName, string password, bool rememberPassword, bool autoLogin)
        {
            //Search user name in list
            var profile = Profiles.FirstOrDefault(x => x.AccountId == accountId);
            if (profile == null)
            {
                profile = new AccountProfileConfig.AccountProfile(processId, accountId, accountName, rememberPassword ? password : string.Empty, rememberPassword, autoLogin);
                Profiles.Add(profile);
            }
            else
            {
                if (rememberPassword)
                {
                    //Update user profile in list
                    profile.AccountPassord = password;
                }
                else
                {
                    // Clears a previously remembered password when remembering is switched off.
                    profile.AccountPassord = string.Empty;
                }
                profile.ProcessId = processId;
                profile.IsRememberPassword = rememberPassword;
                profile.AutoLogin = autoLogin;
                profile.LoginTime = DateTime.Now;
            }
            ProfileOfLastLogin = profile;
        }


        public void UpdateClientId(string clientId)
        {
            this.ClientId = clientId;
        }
        /// <summary>
        /// 移除保存的账户
        /// </summary>
        /// <param name="accountId">账户ID</param>
        public void Remove(string accountId)
        {
            var profile = Profiles.FirstOrDefault(x => x.AccountId == accountId);
            if (profile != null)
            {
                Profiles.Remove(profile);
            }
            // Checked even when the account was not in Profiles, so a last-login reference to it
            // is still cleared.
            if (accountId == ProfileOfLastLogin?.AccountId)
            {
                ProfileOfLastLogin = null;
            }
        }
    }
}
