using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The accounts locked on this machine and until when.
    /// </summary>
    public class AccountLockInfo
    {
        /// <summary>
        /// The time each locked account (by id) is locked until.
        /// </summary>
        public Dictionary<string, DateTime> LockedUntil { get; set; } = new Dictionary<string, DateTime>();
    }
}
