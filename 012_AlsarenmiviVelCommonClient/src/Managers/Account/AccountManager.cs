using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Account
{
    /// <summary>
    /// The signed-in account's details, read from the server connection's account.
    /// </summary>
    public class AccountManager : IAccountManager
    {
        /// <inheritdoc />
        public bool HasAIDiagnosis { get; set; }

        /// <inheritdoc />
        public bool IsVisitor { get; set; }

        /// <inheritdoc />
        public AccountDetail CurrentAccountDetail
        {
            get
            {
                var account = AppManager.Instance.GetManager<IvCloudClientManager>()?.Account;
                return account == null ? null : new AccountDetail { Id = account.AccountId, Name = account.AccountName, DisplayName = account.AccountName };
            }
        }
    }
}
