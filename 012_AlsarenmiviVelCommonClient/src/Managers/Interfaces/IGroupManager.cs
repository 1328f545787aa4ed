using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Args;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The account's groups (community chat tables) and their members.
    /// </summary>
    public interface IGroupManager
    {
        /// <summary>The groups.</summary>
        IEnumerable<LocalGroupAddress> Groups { get; }

        /// <summary>Each group's members, by group id.</summary>
        Dictionary<string, List<LocalTableMember>> GroupMembers { get; }

        /// <summary>Raised when a group's members changed.</summary>
        event EventHandler<GroupChangedMembersArgs> GroupMembersChanged;

        /// <summary>Raised when groups were added or removed.</summary>
        event EventHandler<CollectionChangedArgs<LocalGroupAddress>> AddressCollectionChanged;

        /// <summary>Leaves (deletes) a group.</summary>
        System.Threading.Tasks.Task<bool> DeleteGroupAsync(string groupId);
    }
}
