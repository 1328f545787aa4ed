using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The members of a group changed.
    /// </summary>
    public class GroupChangedMembersArgs : EventArgs
    {
        /// <summary>Group id.</summary>
        public string GroupId { get; set; }

        /// <summary>The members whose details changed.</summary>
        public List<LocalTableMember> ChangedMemberList { get; set; }
    }
}
