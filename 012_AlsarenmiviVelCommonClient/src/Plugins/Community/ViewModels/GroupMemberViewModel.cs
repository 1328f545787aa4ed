/*
 * A grid cell for one group member, showing the avatar and a name that can be updated after
 * creation; tapping opens that member's profile page.
 */
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    public class GroupMemberViewModel : GroupMemberBaseViewModel
    {
        private string _displayName;
        public string DisplayName
        {
            get => _displayName;

            set
            {
                if (_displayName == value)
                {
                    return;
                }

                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public GroupMemberViewModel(LocalTableMember tableMember) : base(tableMember)
        {
            Icon = tableMember.DisplaySmallAvatar;
            DisplayName = tableMember.MemberName;
        }

        protected override void OnTappedExecute(object obj)
        {
            if (!TappedCommand.IsEnabled)
            {
                return;
            }

            // The profile gets the id, name and avatar from the member record, not from the
            // current DisplayName, and it is shown without awaiting.
            UiManager.ShowPageAsync<IContactProfilePageViewModel>(new ContactProfilePageViewModel(TableMember.MemberId, TableMember.MemberName, TableMember.DisplaySmallAvatar));
        }
    }
}
