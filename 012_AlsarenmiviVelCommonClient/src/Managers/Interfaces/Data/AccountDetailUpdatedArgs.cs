using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The items of the account's details that changed.
    /// </summary>
    public class AccountDetailUpdatedArgs : EventArgs
    {
        /// <summary>The changed items.</summary>
        public List<AccountDetailItem> Items { get; set; } = new List<AccountDetailItem>();
    }
}
