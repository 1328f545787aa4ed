using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// Adds members to a group.
    /// </summary>
    public class AddGroupMemberPageViewModel : ModalPageViewModel, IAddGroupMemberPageViewModel
    {
        /// <summary>Creates the page for the group.</summary>
        public AddGroupMemberPageViewModel(string groupId)
        {
            GroupId = groupId;
        }

        /// <summary>Group id.</summary>
        public string GroupId { get; }
    }
}
