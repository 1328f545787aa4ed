using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// Removes members from a group.
    /// </summary>
    public class DeleteGroupMemberPageViewModel : ModalPageViewModel, IDeleteGroupMemberPageViewModel
    {
        /// <summary>Creates the page for the group.</summary>
        public DeleteGroupMemberPageViewModel(string groupId)
        {
            GroupId = groupId;
        }

        /// <summary>Group id.</summary>
        public string GroupId { get; }
    }
}
