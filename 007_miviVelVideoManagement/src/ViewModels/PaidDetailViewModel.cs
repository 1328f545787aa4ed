/*
 * Shows the users who paid for one video, loaded 20 at a time from the client manager. The
 * constructor starts loading page 0 without awaiting it, and ShowMoreCommand fetches the page
 * after those already held. Both paths toggle IsBusy on the main dispatcher and skip users whose
 * Id is already in UserList.
 */
using NPOI.SS.UserModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.Models;
using miviVel.Video.Management.Utilities;

namespace miviVel.Video.Management.ViewModels
{
    public class PaidDetailViewModel : ModalPageViewModel
    {
        private const int _pageSize = 20;

        private string _videoId;
        private readonly IUIManager _uiManager;

        private IvCloudClientManager _miviVelClientManager;

        public ObservableCollection<PaidUserModel> UserList { get; set; }

        public ButtonCommand ShowMoreCommand { get; set; }

        public PaidDetailViewModel(string viedoId) : base()
        {
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();

            UserList = new ObservableCollection<PaidUserModel>();

            ShowMoreCommand = new ButtonCommand(OnExecuteShowMore) { Description = "" };

            _videoId = viedoId;

            // InitData is async void, so the constructor returns before the first page arrives.
            InitData();
        }

        /// <summary>
        /// Loads page 0 with an empty search text. The client answers an empty list when the
        /// request fails.
        /// </summary>
        private async void InitData()
        {
            // IsBusy changes go through the main dispatcher, whichever thread this code runs on.
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = true);
            var list = await _miviVelClientManager.GetVideoPaidUsersAsync(_videoId, string.Empty, 0, _pageSize);
            foreach (var item in list)
            {
                if (UserList.FirstOrDefault(x => x.Id == item.Id) == null)
                {
                    UserList.Add(item);
                }
            }
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
        }

        private async void OnExecuteShowMore(object obj)
        {
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = true);
            // The page index is the loaded count divided by the page size, rounded up: 40 users
            // give page 2, and 25 users give 25/20 = 1 plus 1 = page 2.
            var nextPage = UserList.Count % _pageSize == 0 ? UserList.Count / _pageSize : UserList.Count / _pageSize + 1;
            var list = await _miviVelClientManager.GetVideoPaidUsersAsync(_videoId, string.Empty, nextPage, _pageSize);
            foreach (var item in list)
            {
                // Filtering by Id keeps users already returned by an earlier page from appearing
                // twice.
                if (UserList.FirstOrDefault(x => x.Id == item.Id) == null)
                {
                    UserList.Add(item);
                }
            }
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
        }

    }
}
