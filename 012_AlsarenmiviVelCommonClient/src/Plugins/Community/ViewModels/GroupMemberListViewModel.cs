/*
 * Maintains the member grid for one group. FillDatas reconciles the cells against a fresh member
 * list by MemberId, AddButtons appends add and delete buttons for enterprise logins, and group
 * manager notifications keep names and membership current. _groupMemberViewModels tracks only the
 * member cells this class created, while GroupMembers is the bound collection and also holds the
 * buttons; FillDatas edits GroupMembers through the main dispatcher. RowNumber is set to the
 * number of cells in GroupMembers after each reconcile, and the GroupMembersChanged subscription
 * lasts until DoDispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Community.Models;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    public class GroupMemberListViewModel : ViewModel
    {
        private readonly IGroupManager _groupManager;
        private readonly IPlatformManager _platformManager;
        /// <summary>
        /// Member cells only; AddButtons never puts buttons here, so FillDatas never schedules them
        /// for removal.
        /// </summary>
        private readonly List<GroupMemberBaseViewModel> _groupMemberViewModels;
        private readonly string _groupId;

        private int _rowNumber;
        public int RowNumber
        {
            get => _rowNumber;
            set
            {
                // Raises the change on every assignment, even when the count is unchanged.
                _rowNumber = value;
                OnPropertyChanged(nameof(RowNumber));
            }
        }

        public ObservableCollection<GroupMemberBaseViewModel> GroupMembers { get; }

        public GroupMemberListViewModel(string groupId)
        {
            _groupId = groupId;
            _groupManager = AppManager.Instance.GetManager<IGroupManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _groupMemberViewModels = new List<GroupMemberBaseViewModel>();
            GroupMembers = new ObservableCollection<GroupMemberBaseViewModel>();
            // Stays subscribed for the object's lifetime; DoDispose removes it.
            _groupManager.GroupMembersChanged += OnGroupMemberChanged;
        }

        public void FillDatas(List<LocalTableMember> localTableMembers)
        {
            Logger.WriteLineInfo($"FillDatas {DateTime.Now}");
            // Both sides are reduced to MemberId lists for the diff. Example: existing cells a and
            // b with incoming members b and c give addList [c] and removeList [a], and b is left
            // untouched.
            var ids = _groupMemberViewModels.Select(c => c.MemberId).ToList();
            var localMemberIds = localTableMembers.Select(x => x.MemberId).ToList();
            // 增加成员
            var addList = localTableMembers.Where(t => !ids.Contains(t.MemberId)).ToList();
            // 删除成员
            var removeList = _groupMemberViewModels.Where(t => !localMemberIds.Contains(t.MemberId)).ToList();
            foreach (var addMember in addList)
            {
                // Skips a member that already has a cell in the bound collection with the same
                // MemberId, even if the private list lacks it.
                if(GroupMembers.Any(m => m.MemberId == addMember.MemberId)) continue;
                var addGroupMemberViewModel = new GroupMemberViewModel(addMember);
                _groupMemberViewModels.Add(addGroupMemberViewModel);
                // The private list is updated on the calling thread, while the bound collection is
                // changed only through MainDispatcher.Invoke.
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    GroupMembers.Add(addGroupMemberViewModel);
                });
            }
            if (removeList.Any())
            {
                foreach (var groupMemberBaseViewModel in removeList)
                {
                    _groupMemberViewModels.Remove(groupMemberBaseViewModel);
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        GroupMembers.Remove(groupMemberBaseViewModel);
                    });   
                }
            }
            // Refreshed after additions as well as removals, so it always counts the cells.
            RowNumber = GroupMembers.Count;

        }

        public void AddButtons()
        {
            // Buttons are offered only for enterprise logins, and each carries this group's id for
            // the page it opens.
            if (_platformManager.LoginSource == LoginSource.Enterprise)
            {
                var groupOperationList = new List<GroupOperationButton>
                {
                    new GroupOperationButton
                    {
                        Icon = LoadImageHelper.LoadImageBytes("AddMember"),
                        ButtonType = ButtonTypeEnum.Add,
                        GroupId = _groupId
                    },
                    new GroupOperationButton
                    {
                        Icon = LoadImageHelper.LoadImageBytes("DeleteMember"),
                        ButtonType = ButtonTypeEnum.Delete,
                        GroupId = _groupId
                    }
                };
                foreach (var groupOperation in groupOperationList)
                {
                    GroupMembers.Add(new GroupMemberButtonViewModel(groupOperation));
                }
            }
        }

        private void OnGroupMemberChanged(object sender, GroupChangedMembersArgs e)
        {
            // Names are refreshed for any matching cell whatever group the event is for, and only
            // member cells have a DisplayName to update.
            if (e.ChangedMemberList != null)
            {
                foreach (var localTableMember in e.ChangedMemberList)
                {
                    var groupMemberBaseViewModel =
                        GroupMembers.FirstOrDefault(v => v.MemberId == localTableMember.MemberId);
                    if (groupMemberBaseViewModel != null)
                    {
                        if (groupMemberBaseViewModel is GroupMemberViewModel currentGroupMemberViewModel)
                        {
                            currentGroupMemberViewModel.DisplayName = localTableMember.MemberName;
                        }
                    }
                }
            }

            // Membership is reconciled only for this page's group, using the group manager's
            // current list for it.
            if (e.GroupId == _groupId)
            {
                FillDatas(_groupManager.GroupMembers[_groupId]);
            }
        }

        protected override void DoDispose()
        {
            // Unsubscribes first, so no late notification refills the lists while they are
            // cleared.
            _groupManager.GroupMembersChanged -= OnGroupMemberChanged;
            _groupMemberViewModels.Clear();
            GroupMembers.Clear();
            base.DoDispose();
        }
    }
}
