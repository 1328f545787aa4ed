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

        /// <summary>The details of an account met: blank ones, as no other account's details reach this client.</summary>
        public AccountDetail GetCurrentAccountDetails(string accountId) => new AccountDetail { Id = accountId, HospitalInfo = new OrganizationInfo() };
    }
}
