/*
 * Keeps saved login profiles grouped by server address, and is marked as a data contract so the
 * whole list can be stored and reloaded. Every read and write picks the AccountProfileItem whose
 * ServerAddress equals AppManager.ServerUrl, so changing that URL changes which group all members
 * see. AddOrUpate creates that group on first use or passes the call to the group's own
 * AddOrUpate. Remove also passes to the group. The nested AccountProfile holds one account and
 * routes its password through EncryptHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using miviVel.Video.Management.Helpers;

namespace miviVel.Video.Management.Managers
{
    [DataContract]
    public class AccountProfileConfig
    {
        #region 属性

        /// <summary>
        /// Private, but still a data member, so it is written out with the contract while callers
        /// reach it only through the server-matched item. The ?. operators make lookups yield null,
        /// and adds do nothing, when the list is null.
        /// </summary>
        [DataMember]
        private List<AccountProfileItem> AccountProfileItems { get; set; }
        [IgnoreDataMember]
        public AccountProfileItem AccountProfileItem
        {
            // Null when no group exists for the current server URL or when the list itself is
            // null. If two groups share one address, the first one wins.
            get { return AccountProfileItems?.FirstOrDefault(m => m.ServerAddress == AppManager.ServerUrl); }
        }

        /// <summary>
        /// Null-propagates through both steps, so it is null when this server has no group or when
        /// its last-login profile was removed.
        /// </summary>
        public string LastLoginAccountId => AccountProfileItem?.ProfileOfLastLogin?.AccountId;

        [IgnoreDataMember]
        public string Id => @"LoginProfile.prof";

        #endregion

        #region 构造函数

        public AccountProfileConfig()
        {
            AccountProfileItems = new List<AccountProfileItem>();
        }

        #endregion

        #region 方法

        /// <summary>
        /// The password is stored only when rememberPassword is true; otherwise an empty string
        /// goes in, and the group's AddOrUpate applies the same rule again. A new group starts with
        /// this one profile as both its only entry and its last login.
        /// </summary>
        public void AddOrUpate(int processId, string accountId, string accountName, string password, bool rememberPassword, bool autoLogin,string clientId)
        {
            AccountProfileItem accountProfileItem = AccountProfileItems?.FirstOrDefault(m => m.ServerAddress == AppManager.ServerUrl);
            if (accountProfileItem == null)
            {
                var profile = new AccountProfile(processId, accountId, accountName, rememberPassword ? password : string.Empty, rememberPassword, autoLogin);
                var item = new AccountProfileItem(AppManager.ServerUrl, profile,clientId);
                AccountProfileItems?.Add(item);
            }
            else
            {
                //1.更新客户端UUID
                accountProfileItem.UpdateClientId(clientId);
                //2.保存账户
                accountProfileItem.AddOrUpate(processId, accountId, accountName, rememberPassword ? password : string.Empty, rememberPassword, autoLogin);
            }
        }

        /// <summary>
        /// Does nothing when the current server has no group.
        /// </summary>
        public void Remove(string accountId)
        {
            AccountProfileItem?.Remove(accountId);
        }

        #endregion

        [DataContract]
        public class AccountProfile
        {
            #region 属性

            /// <summary>
            /// 账户ID
            /// </summary>
            [DataMember]
            public string AccountId { get; private set; }

            /// <summary>
            /// 账户名称
            /// </summary>
            [DataMember]
            public string AccountName { get; private set; }

            /// <summary>
            /// 密码
            /// </summary>
            [DataMember]
            private string Password { get; set; }

            /// <summary>
            /// 账户密码
            /// </summary>
            [IgnoreDataMember]
            public string AccountPassord
            {
                // Runs the stored value back through EncryptHelper.Decode on every get. Only the
                // Password member is serialized.
                get { return EncryptHelper.Decode(Password); }
                set
                {
                    var word = EncryptHelper.Encode(value);
                    Password = word;
                }
            }

            /// <summary>
            /// 是否记住密码
            /// </summary>
            [DataMember]
            public bool IsRememberPassword { get; set; }

            /// <summary>
            /// 是否开启自动登录
            /// </summary>
            [DataMember]
            public bool AutoLogin { get; set; }

            /// <summary>
            /// 进程ID
            /// </summary>
            [DataMember]
            public int ProcessId { get; set; }

            /// <summary>
            /// 登录时间
            /// </summary>
            [DataMember]
            public DateTime LoginTime { get; set; }

            #endregion

            #region 构造函数

            public AccountProfile(int processId, string accountId, string accountName, string password, bool isRememberPassword, bool autoLogin)
            {
                ProcessId = processId;
                AccountId = accountId;
                AccountName = accountName;
                AccountPassord = password;
                IsRememberPassword = isRememberPassword;
                AutoLogin = autoLogin;
                // Set to local time at construction. AccountProfileItem.AddOrUpate refreshes it
                // when the same account logs in again.
                LoginTime = DateTime.Now;
            }

            #endregion
        }
    }
}
