using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// One changed item of an account's details.
    /// </summary>
    public class AccountDetailItem
    {
        /// <summary>Account item type.</summary>
        public AccountItemType AccountItemType { get; set; }

        /// <summary>Value.</summary>
        public object Value { get; set; }

        /// <summary>The value as T.</summary>
        public T GetValue<T>() => (T)Value;
    }
}
