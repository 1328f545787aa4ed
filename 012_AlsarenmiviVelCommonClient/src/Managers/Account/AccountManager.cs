/*
 * Keeps per-account caches of the signed-in account's detail and terminals, keyed by the account
 * id that the cloud client manager reports. The getters compare that id with the cached one and
 * rebuild on a mismatch, so a sign-in as another account discards the old data without an explicit
 * reset. Terminal lists and profile changes are sent through the cloud client's Leaf connection on
 * a background task. A profile change that the server accepts is copied into the cached detail and
 * announced through AccountDetailUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Storage.Download;
using Alsaren.miviVel.Protocol.Messages.Client.Account;

namespace Alsaren.miviVel.Common.Client.Managers.Account
{
    /// <summary>
    /// The signed-in account's details: read from the server connection's account, changed on the
    /// server.
    /// </summary>
    public class AccountManager : IAccountManager
    {
        /// <summary>
        /// The one list instance handed out by Terminals; it is cleared and refilled in place under
        /// a lock on itself, never replaced.
        /// </summary>
        private readonly List<TerminalInfo> _terminals = new List<TerminalInfo>();
        /// <summary>
        /// Built from the account's name alone, so Region, Hospital and similar fields stay unset
        /// until ChangeAccountInfoAsync writes them.
        /// </summary>
        private AccountDetail _detail;
        /// <summary>
        /// Account id the terminal list was read for; null after a failed or accountless read.
        /// </summary>
        private string _terminalsAccountId;

        /// <inheritdoc />
        public event EventHandler<AccountDetailUpdatedArgs> AccountDetailUpdated;

        /// <inheritdoc />
        public bool HasAIDiagnosis { get; set; }

        /// <inheritdoc />
        public bool IsVisitor { get; set; }

        /// <inheritdoc />
        public bool ifHasQCPermission { get; set; }

        /// <summary>
        /// The signed-in account's terminals, read from the server the first time they are asked
        /// for after a sign-in; <see cref="RefreshTerminalsAsync"/> reads them again.
        /// </summary>
        public List<TerminalInfo> Terminals
        {
            get
            {
                // With no account signed in both sides are null, so no read is attempted; after a
                // failed read the null id forces a retry on the next access.
                if (AppManager.Instance.GetManager<IvCloudClientManager>()?.Account?.AccountId != _terminalsAccountId)
                {
                    ReadTerminals(string.Empty);
                }
                return _terminals;
            }
        }

        /// <inheritdoc />
        public AccountDetail CurrentAccountDetail
        {
            get
            {
                var account = AppManager.Instance.GetManager<IvCloudClientManager>()?.Account;
                if (account == null)
                {
                    return null;
                }
                // A new account id replaces the cached detail, dropping any edits made for the
                // previous account.
                if (_detail?.Id != account.AccountId)
                {
                    _detail = new AccountDetail { Id = account.AccountId, Name = account.AccountName, NickName = account.AccountName, DisplayName = account.AccountName };
                }
                return _detail;
            }
        }

        /// <inheritdoc />
        public Task RefreshTerminalsAsync(string keyword)
        {
            // Runs the blocking Leaf request off the calling thread; the task ends when the shared
            // list has been refilled.
            return Task.Run(() => ReadTerminals(keyword));
        }

        /// <summary>
        /// Replaces <see cref="Terminals"/> with the signed-in account's terminals matching the
        /// keyword (none while no account is signed in).
        /// </summary>
        private void ReadTerminals(string keyword)
        {
            var cloud = AppManager.Instance.GetManager<IvCloudClientManager>();
            var account = cloud?.Account;
            lock (_terminals)
            {
                _terminals.Clear();
                // Cleared first, so a read that returns early or throws leaves the list marked as
                // not loaded.
                _terminalsAccountId = null;
                if (account == null || !cloud.IsConnected)
                {
                    return;
                }
                // The keyword filters the list; the getter's reload passes an empty keyword.
                var result = FindAccountTerminalsResult.Convert(cloud.Leaf.Send(new FindAccountTerminalsRequest { AccountData = cloud.AccountMessage(), Keyword = keyword }));
                _terminals.AddRange(result.Terminals.Select(t => new TerminalInfo
                {
                    Id = t.Id, Name = t.Name, Description = t.Description, Model = t.Model, IsVirtualDevice = t.IsVirtualDevice, CreateTime = t.CreateTime,
                }));
                // Set last, so the cache counts as valid only after the list is filled.
                _terminalsAccountId = account.AccountId;
            }
        }

        /// <inheritdoc />
        public Task<byte[]> GetAccountAvatarAsync(string avatarImageToken)
        {
            return Task.Run(() =>
            {
                try
                {
                    // The token and three nulls are passed as they stand to the download helper.
                    return DownloadHelper.GetFile(avatarImageToken, null, null, null).GetBytes();
                }
                catch (Exception ex) when (ex is System.Net.WebException || ex is UriFormatException || ex is ArgumentException)
                {
                    // Only these exception types become a null avatar; any other exception faults
                    // the task.
                    return null;
                }
            });
        }

        /// <inheritdoc />
        public Task<bool> ChangeAccountInfoAsync(string nickName, string region, string hospital, string department)
        {
            var cloud = AppManager.Instance.GetManager<IvCloudClientManager>();
            var detail = CurrentAccountDetail;
            // Returns false without contacting the server when no account is signed in or the
            // connection is down.
            if (detail == null || !cloud.IsConnected)
            {
                return Task.FromResult(false);
            }
            // Account data is taken before the background task starts.
            var accountData = cloud.AccountMessage();
            return Task.Run(() =>
            {
                var request = new ChangeAccountInfoRequest
                {
                    AccountData = accountData,
                    NickName = nickName,
                    Region = region,
                    Hospital = hospital,
                    Department = department,
                };
                // Any result other than OK leaves the cached detail and the event untouched.
                if (ResultMessage.Convert(cloud.Leaf.Send(request)) != CCR.OK)
                {
                    return false;
                }
                detail.NickName = nickName;
                // A set full name keeps priority as the display name; with an empty or blank full
                // name the new nickname is shown.
                detail.DisplayName = string.IsNullOrWhiteSpace(detail.FullName) ? nickName : detail.FullName;
                detail.Region = region;
                detail.Hospital = hospital;
                detail.Department = department;
                // Subscribers receive all four fields, changed or not, in the fixed order
                // nickname, region, hospital, department.
                var args = new AccountDetailUpdatedArgs();
                args.Items.Add(new AccountDetailItem { AccountItemType = AccountItemType.NickName, Value = nickName });
                args.Items.Add(new AccountDetailItem { AccountItemType = AccountItemType.Region, Value = region });
                args.Items.Add(new AccountDetailItem { AccountItemType = AccountItemType.Hospital, Value = hospital });
                args.Items.Add(new AccountDetailItem { AccountItemType = AccountItemType.Department, Value = department });
                AccountDetailUpdated?.Invoke(this, args);
                return true;
            });
        }
    }
}
