using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A user (an expert) as the server lists it.
    /// </summary>
    public class UserInfo
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>User name.</summary>
        public string UserName { get; set; }
    }
}
