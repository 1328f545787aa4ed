using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// An account just registered.
    /// </summary>
    public class CurrentRegisterAccount
    {
        /// <summary>The phone number or mail address registered with.</summary>
        public string RegistInfo { get; set; }

        /// <summary>Account name.</summary>
        public string AccountName { get; set; }

        /// <summary>Password.</summary>
        public string Password { get; set; }
    }
}
