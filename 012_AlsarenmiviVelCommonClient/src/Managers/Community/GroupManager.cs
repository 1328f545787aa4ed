/*
 * Keeps a cached copy of the signed-in account's groups and members. Both getters call Load under
 * one lock, and Load asks the server again only when the account id differs from the one last
 * loaded. Deleting a group asks the server first, then removes the group locally and raises
 * AddressCollectionChanged with the removed entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Args;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Protocol.Messages.Client.Community;

namespace Alsaren.miviVel.Common.Client.Managers.Community
{
    /// <summary>
    /// The signed-in account's groups and their members, read from the server when first asked
    /// for (again after the account changed); leaving a group is done on the server.
    /// </summary>
    public class GroupManager : IGroupManager
    {
        /// <summary>
        /// Guards both collections and _accountId, since each getter may reload all three.
        /// </summary>
        private readonly object _lock = new object();
        private readonly List<LocalGroupAddress> _groups = new List<LocalGroupAddress>();
        private readonly Dictionary<string, List<LocalTableMember>> _groupMembers = new Dictionary<string, List<LocalTableMember>>();
        /// <summary>
        /// This is the account whose groups are loaded. It stays null until a load succeeds, so
        /// with no one signed in, both ids are null and Load returns at once with empty lists.
        /// </summary>
        private string _accountId;

        /// <inheritdoc />
        public event EventHandler<GroupChangedMembersArgs> GroupMembersChanged;

        /// <inheritdoc />
        public event EventHandler<CollectionChangedArgs<LocalGroupAddress>> AddressCollectionChanged;

        /// <inheritdoc />
        public IEnumerable<LocalGroupAddress> Groups
        {
            get
            {
                lock (_lock)
                {
                    Load();
                    // Returns a copy, so callers can iterate it after the lock is released.
                    return _groups.ToList();
                }
            }
        }

        /// <inheritdoc />
        public Dictionary<string, List<LocalTableMember>> GroupMembers
        {
            get
            {
                lock (_lock)
                {
                    Load();
                    // Returns the dictionary itself, not a copy.
                    return _groupMembers;
                }
            }
        }

        /// <inheritdoc />
        public Task<bool> DeleteGroupAsync(string groupId)
        {
            return Task.Run(() =>
            {
                // When the server does not answer OK, the result is false and nothing local
                // changes.
                if (ResultMessage.Convert(CloudRequest.Send(new DeleteGroupRequest { GroupId = groupId })) != CCR.OK)
                {
                    return false;
                }
                List<LocalGroupAddress> removed;
                lock (_lock)
                {
                    // The removed entries are collected before RemoveAll so the event can report
                    // them; the event is raised outside the lock.
                    removed = _groups.Where(g => g.Id == groupId).ToList();
                    _groups.RemoveAll(g => g.Id == groupId);
                    _groupMembers.Remove(groupId);
                }
                AddressCollectionChanged?.Invoke(this, new CollectionChangedArgs<LocalGroupAddress>(new LocalGroupAddress[0], removed));
                return true;
            });
        }

        private void Load()
        {
            var accountId = CloudRequest.AccountId;
            if (accountId == _accountId)
            {
                return;
            }
            // Clears before asking. A failed request leaves empty lists and leaves _accountId
            // unchanged, so the next access tries again.
            _groups.Clear();
            _groupMembers.Clear();
            if (!(CloudRequest.Send(new FindGroupsRequest()) is FindGroupsResult result))
            {
                return;
            }
            _accountId = accountId;
            foreach (var group in result.Groups)
            {
                _groups.Add(new LocalGroupAddress { Id = group.Id, Name = group.Name });
                // The indexer overwrites a repeated group id, while _groups gets one entry for
                // each.
                _groupMembers[group.Id] = group.Members.Select(m => new LocalTableMember { MemberId = m.MemberId, MemberName = m.MemberName }).ToList();
            }
        }
    }
}
