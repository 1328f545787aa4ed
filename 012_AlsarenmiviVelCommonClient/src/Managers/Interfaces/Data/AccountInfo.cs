using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The signed-in account as the server gives it.
    /// </summary>
    public class AccountInfo
    {
        /// <summary>Account id.</summary>
        public string AccountId { get; set; }

        /// <summary>Account name.</summary>
        public string AccountName { get; set; }

        /// <summary>Session id.</summary>
        public string SessionId { get; set; }

        /// <summary>Details of the accounts met (meeting members), by id.</summary>
        public Dictionary<string, AccountDetail> KnownAccountDetails { get; set; } = new Dictionary<string, AccountDetail>();

        /// <summary>The details of an account met; blank ones when it is unknown.</summary>
        public AccountDetail GetCurrentAccountDetails(string accountId) => accountId != null && KnownAccountDetails.TryGetValue(accountId, out var detail) ? detail : new AccountDetail { Id = accountId, HospitalInfo = new OrganizationInfo() };
    }
}
