using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers
{
    /// <summary>
    /// The client's configuration as the shell sets it at start, and the accounts locked after
    /// too many wrong passwords (kept with the local data).
    /// </summary>
    public class ClientConfigurationManager : IClientConfigurationManager
    {
        /// <summary>
        /// How long a locked account stays locked.
        /// </summary>
        public static readonly TimeSpan LockTime = TimeSpan.FromMinutes(30);

        private AccountLockInfo _locks = new AccountLockInfo();

        /// <inheritdoc />
        public event EventHandler<string> AccountLockChanged;

        /// <inheritdoc />
        public bool IsAllInOneVersion { get; set; }

        /// <inheritdoc />
        public bool IsCloudVersion { get; set; } = true;

        /// <inheritdoc />
        public string AccountName { get; set; }

        /// <inheritdoc />
        public string TokenId { get; set; } = string.Empty;

        /// <inheritdoc />
        public bool IsFirstLogin { get; set; }

        /// <inheritdoc />
        public bool IsSingleLogin { get; set; }

        /// <inheritdoc />
        public int SingleMode { get; set; }

        /// <inheritdoc />
        public void LoadAccountLockInfo()
        {
            _locks = AppManager.Instance.GetManager<ILocalDataManager>()?.Get<AccountLockInfo>() ?? new AccountLockInfo();
        }

        /// <inheritdoc />
        public void InvokeCurrentAccountLock(string accountId, string accountName, bool isLock = false)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                return;
            }
            if (isLock)
            {
                _locks.LockedUntil[accountId] = DateTime.Now + LockTime;
                AppManager.Instance.GetManager<ILocalDataManager>()?.Store(_locks);
            }
            if (_locks.LockedUntil.TryGetValue(accountId, out var until) && until > DateTime.Now)
            {
                AccountLockChanged?.Invoke(this, ((int)(until - DateTime.Now).TotalSeconds).ToString());
            }
        }
    }
}
