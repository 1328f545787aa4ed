using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// An account saved on this machine.
    /// </summary>
    public class AccountProfile
    {
        /// <summary>Account id.</summary>
        public string AccountId { get; set; }

        /// <summary>Account name.</summary>
        public string AccountName { get; set; }

        /// <summary>The saved password (empty unless remembered).</summary>
        public string AccountPassord { get; set; }

        /// <summary>Is remember password.</summary>
        public bool IsRememberPassword { get; set; }

        /// <summary>Auto login.</summary>
        public bool AutoLogin { get; set; }

        /// <summary>Client id.</summary>
        public string ClientId { get; set; }

        /// <summary>Process id.</summary>
        public int ProcessId { get; set; }

        /// <summary>Is password expirated.</summary>
        public bool IsPasswordExpirated { get; set; }

        /// <summary>Number of login failures.</summary>
        public int NumberOfLoginFailures { get; set; }

        /// <summary>Login time.</summary>
        public DateTime LoginTime { get; set; }
    }
}
