/*
 * Presents the group manager's groups as a list of cells sorted by DisplayPinYinName, with a
 * search box that narrows the visible list and live updates when groups are added or removed.
 * _groups holds every cell and is the source for filtering. Groups is what the view binds to: it
 * is replaced by a filtered or full copy when the search text changes, and AddGroups and
 * RemoveGroups edit it in place. Cells report busy state back to the page through two callbacks
 * and the HandleDeleteGroup event, and DoDispose detaches the handlers attached in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Alsaren.IUS.Common.Args;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Common.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    internal class GroupListPageViewModel : BasePageViewModel, IGroupListPageViewModel
    {
        private readonly IPlatformManager _platformManager;
        private readonly IGroupManager _groupManager;
        /// <summary>
        /// Every cell this page has created; search results are taken from this list, not from
        /// Groups.
        /// </summary>
        private readonly List<GroupListCellViewModel> _groups;

        public PrimarySearchBarViewModel SearchViewModel { get; }

        public ObservableCollection<GroupListCellViewModel> Groups { get; private set; }

        public GroupListPageViewModel()
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _groupManager = AppManager.Instance.GetManager<IGroupManager>();
            _groups = new List<GroupListCellViewModel>();
            foreach (var groupAddress in _groupManager.Groups)
            {
                // The two lambdas let the cell switch the page's IsBusy on and off, marshalled
                // through MainDispatcher so the property is set on the main thread whichever
                // thread runs them.
                var groupListCellViewModel = new GroupListCellViewModel(groupAddress, () =>
                {
                    _platformManager.MainDispatcher.Invoke(() => { IsBusy = true; });
                }, () =>
                {
                   _platformManager.MainDispatcher.Invoke(() => { IsBusy = false; });
                });
                groupListCellViewModel.HandleDeleteGroup += OnHandleDeleteGroup;
                _groups.Add(groupListCellViewModel);
            }

            // OrderBy returns a new list, so the field is reassigned here, which the constructor
            // may still do with a readonly field.
            _groups = _groups.OrderBy(v => v.DisplayPinYinName).ToList();
            Groups = new ObservableCollection<GroupListCellViewModel>(_groups);
            // The search bar calls GetFilterData back; the PropertyChanged subscription is
            // separate and only handles the cleared-text case.
            SearchViewModel = new PrimarySearchBarViewModel(GetFilterData);
            SearchViewModel.PropertyChanged += OnPropertyChanged;
            _groupManager.AddressCollectionChanged += OnGroupsChanged;
        }

        /// <summary>
        /// Unlike the busy callbacks, this sets IsBusy directly on whatever thread raises the
        /// event.
        /// </summary>
        private void OnHandleDeleteGroup(object sender, bool status)
        {
            IsBusy = status;
        }

        private void GetFilterData()
        {
            var keyword = SearchViewModel.SearchBarText ?? string.Empty;
            // Filtering is a case-sensitive substring match on Name over all cells; a null search
            // text becomes empty, and every string contains the empty string, so that yields every
            // cell.
            var handlerAppList = _groups.Where(c => c.Name.Contains(keyword)).ToList();
            // A new collection is assigned rather than edited, so the explicit notification is
            // what makes the view rebind to it.
            Groups = new ObservableCollection<GroupListCellViewModel>(handlerAppList);
            OnPropertyChanged(() => Groups);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only reacts when SearchBarText becomes null, empty or whitespace; then the full list
            // is restored, so clearing the box undoes any filter.
            if (e.PropertyName != "SearchBarText" || !string.IsNullOrWhiteSpace(SearchViewModel.SearchBarText)) return;
            Groups = new ObservableCollection<GroupListCellViewModel>(_groups);
            OnPropertyChanged(() => Groups);
        }

        private void OnGroupsChanged(object sender, CollectionChangedArgs<Managers.Interfaces.Data.LocalGroupAddress> e)
        {
            // Additions are handled before removals, both on the main thread because they edit the
            // bound Groups collection.
            _platformManager.MainDispatcher.Invoke(() =>
            {
                if (e.AddedItems != null && e.AddedItems.Any())
                {
                    AddGroups(e.AddedItems);
                }

                if (e.RemovedItems != null && e.RemovedItems.Any())
                {
                    RemoveGroups(e.RemovedItems);
                }
            });
        }

        private void AddGroups(IEnumerable<Managers.Interfaces.Data.LocalGroupAddress> groupAddresses)
        {
            foreach (var groupAddress in groupAddresses)
            {
                // A group whose Id already has a cell is skipped, so a repeated notification does
                // not create a duplicate.
                var originalGroup = _groups.FirstOrDefault(u => u.Id == groupAddress.Id);
                if (originalGroup != null)
                {
                    continue;
                }

                var groupListCellViewModel = new GroupListCellViewModel(groupAddress, () =>
                {
                    _platformManager.MainDispatcher.Invoke(() => { IsBusy = true; });
                }, () =>
                {
                    _platformManager.MainDispatcher.Invoke(() => { IsBusy = false; });
                });
                groupListCellViewModel.HandleDeleteGroup += OnHandleDeleteGroup;
                _groups.Add(groupListCellViewModel);
                Groups.Add(groupListCellViewModel);
            }
            // Reorders in place with Move rather than rebuilding, so the collection keeps its
            // identity and raises move notifications. Example: Groups [B, A, C] sorts to [A, B,
            // C]; at i = 0, A moves from index 1 to 0, giving [A, B, C], and the later moves leave
            // each item where it is.
            var sortedGroup = Groups.OrderBy(g => g.DisplayPinYinName).ToList();
            for (var i = 0; i < sortedGroup.Count; i++)
            {
                Groups.Move(Groups.IndexOf(sortedGroup[i]), i);
            }
        }

        private void RemoveGroups(IEnumerable<Managers.Interfaces.Data.LocalGroupAddress> groupAddresses)
        {
            // Cells are matched by Id; ToList snapshots the matches so _groups can be edited while
            // looping over them.
            var newIds = groupAddresses.Select(u => u.Id);
            foreach (var originalGroup in _groups.Where(u => newIds.Contains(u.Id)).ToList())
            {
                _groups.Remove(originalGroup);
                Groups.Remove(originalGroup);
            }
        }

        /// <summary>
        /// Detaches the handlers on the search bar, the group manager and every cell still in
        /// _groups, so none of them calls into this page afterwards.
        /// </summary>
        protected override void DoDispose()
        {
            SearchViewModel.PropertyChanged -= OnPropertyChanged;
            _groupManager.AddressCollectionChanged -= OnGroupsChanged;
            foreach (var groupListCellViewModel in _groups)
            {
                groupListCellViewModel.HandleDeleteGroup -= OnHandleDeleteGroup;
            }
            base.DoDispose();
        }
    }
}
