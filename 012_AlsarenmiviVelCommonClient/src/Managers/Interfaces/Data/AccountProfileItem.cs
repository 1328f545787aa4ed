using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The saved profiles and the client id of this machine.
    /// </summary>
    public class AccountProfileItem
    {
        /// <summary>Client id.</summary>
        public string ClientId { get; set; }

        /// <summary>The saved profiles.</summary>
        public List<AccountProfile> Profiles { get; set; } = new List<AccountProfile>();

        /// <summary>The profile signed in last.</summary>
        public AccountProfile ProfileOfLastLogin => Profiles.OrderByDescending(p => p.LoginTime).FirstOrDefault();
    }
}
