using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// Items of an account's details.
    /// </summary>
    public enum AccountItemType
    {
        /// <summary>Nick name.</summary>
        NickName,

        /// <summary>Full name.</summary>
        FullName,

        /// <summary>Region.</summary>
        Region,

        /// <summary>Hospital.</summary>
        Hospital,

        /// <summary>Department.</summary>
        Department,

        /// <summary>Small avatar.</summary>
        SmallAvatar,
    }
}
