using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// How an account signs in, and the phone its verification codes go to.
    /// </summary>
    public class LoginAuthInfo
    {
        /// <summary>Auth type.</summary>
        public LoginAuthType AuthType { get; set; }

        /// <summary>Phone.</summary>
        public string Phone { get; set; }
    }
}
