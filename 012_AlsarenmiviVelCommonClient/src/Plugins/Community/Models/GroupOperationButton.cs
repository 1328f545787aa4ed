using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.Models
{
    /// <summary>
    /// An operation button (add or remove members) in a group's member list.
    /// </summary>
    public class GroupOperationButton
    {
        /// <summary>Icon.</summary>
        public byte[] Icon { get; set; }

        /// <summary>The image shown.</summary>
        public byte[] DisplaySmallAvatar => Icon;

        /// <summary>Button type.</summary>
        public ButtonTypeEnum ButtonType { get; set; }

        /// <summary>Group id.</summary>
        public string GroupId { get; set; }
    }
}
