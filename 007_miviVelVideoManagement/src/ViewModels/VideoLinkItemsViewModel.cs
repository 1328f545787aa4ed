/*
 * Holds a full list and a selected list of link items of one fixed type, with commands that add an
 * item to the selection or remove it, matching items by Id. Both lists start empty here, and
 * SearchText only stores and announces its text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.Models;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;

namespace miviVel.Video.Management.ViewModels
{
    public class VideoLinkItemsViewModel : ViewModel
    {
        private string _searchText = string.Empty;
        private IUIManager _uIManager;

        public ObservableCollection<VideoLinkItemInfo> SelectedItems { get; set; }
        public ObservableCollection<VideoLinkItemInfo> AllItems { get; set; }

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    OnPropertyChanged(() => SearchText);
                }
            }
        }

        /// <summary>
        /// Set once in the constructor and read-only afterwards.
        /// </summary>
        public VideoLinkItemType VideoLinkItemType { get; }

        public ButtonCommand AddSelectedItemCommand { get; }
        public ButtonCommand RemoveItemCommand { get; }

        public VideoLinkItemsViewModel(VideoLinkItemType videoLinkItemType)
        {
            VideoLinkItemType = videoLinkItemType;
            _uIManager = Managers.AppManager.Instance.GetManager<IUIManager>();
            SelectedItems = new ObservableCollection<VideoLinkItemInfo>();
            AllItems = new ObservableCollection<VideoLinkItemInfo>();

            AddSelectedItemCommand = new ButtonCommand(OnAddSelectedItem);
            RemoveItemCommand = new ButtonCommand(OnRemoveItem);
        }

        private void OnAddSelectedItem(object obj)
        {
            if (obj is VideoLinkItemInfo videoLinkItemInfo)
            {
                // Duplicates are detected by Id, not by reference. Adding an item whose Id is
                // already selected shows the "Added" hint and leaves the list unchanged.
                if (SelectedItems.Any(t => t.Id == videoLinkItemInfo.Id))
                {
                    _uIManager.ShowHintMessage("Added");
                    return;
                }
                SelectedItems.Add(videoLinkItemInfo);
            }
        }

        private void OnRemoveItem(object obj)
        {
            if (obj is VideoLinkItemInfo targetItem)
            {
                // Looks up the selected entry with the same Id, so a different instance carrying
                // that Id still removes it. A missing match or a blank Id removes nothing.
                var selectItemRemove = this.SelectedItems.FirstOrDefault(t => t.Id == targetItem.Id);
                if (!string.IsNullOrWhiteSpace(selectItemRemove?.Id))
                {
                    SelectedItems.Remove(selectItemRemove);
                }
            }
        }
    }
}
