using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.Models
{
    /// <summary>
    /// The operation buttons of a group's member list.
    /// </summary>
    public enum ButtonTypeEnum
    {
        /// <summary>Add.</summary>
        Add,

        /// <summary>Delete.</summary>
        Delete,
    }
}
