/*
 * A grid cell that stands for a group operation rather than a member; tapping it opens the
 * add-member or delete-member page for the operation's group.
 */
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Community.Models;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    public class GroupMemberButtonViewModel : GroupMemberBaseViewModel
    {
        private readonly GroupOperationButton _groupOperation;

        /// <summary>
        /// Passes no member record, so MemberId is null for this cell.
        /// </summary>
        public GroupMemberButtonViewModel(GroupOperationButton groupOperation) : base(null)
        {
            _groupOperation = groupOperation;
            Icon = groupOperation.DisplaySmallAvatar;
        }

        protected override void OnTappedExecute(object obj)
        {
            if (!TappedCommand.IsEnabled)
            {
                return;
            }

            if (_groupOperation == null)
            {
                return;
            }

            // Each button type opens its own page for GroupId, shown without awaiting; a type
            // other than Add or Delete does nothing.
            if (_groupOperation.ButtonType == ButtonTypeEnum.Add)
            {
                UiManager.ShowPageAsync<IAddGroupMemberPageViewModel>(new AddGroupMemberPageViewModel(_groupOperation.GroupId));
            }

            if (_groupOperation.ButtonType == ButtonTypeEnum.Delete)
            {
                UiManager.ShowPageAsync<IDeleteGroupMemberPageViewModel>(new DeleteGroupMemberPageViewModel(_groupOperation.GroupId));
            }
        }
    }
}
