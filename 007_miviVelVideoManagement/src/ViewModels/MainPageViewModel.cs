/*
 * Runs the main video list page. After login it loads storage settings, shows the page and fetches
 * the first page of videos, then serves the paging, search, refresh, delete, edit and QR-code
 * export commands. Videos are fetched from the client manager 20 at a time, and `_pageIndex` holds
 * the current zero-based page that Prev, Next, Search and Refresh update. The constructor starts
 * the login, and `AfterOnLogin` runs once it returns. Relogin events from the client manager set
 * or clear `ConnectionStatusDescription`, but only while the page is visible.
 */
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using miviVel.Video.Management.Helpers;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.Models;
using miviVel.Video.Management.Utilities;
using miviVel.Video.Management.Views;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;

namespace miviVel.Video.Management.ViewModels
{
    public class MainPageViewModel : ModalPageViewModel
    {
        #region Field

        private readonly IUIManager _uiManager;
        private readonly ILoginManager _loginManager;
        /// <summary>
        /// Supplies the video list, deletion, the server URL and the relogin events. The handlers
        /// are attached in the constructor and detached in Dispose.
        /// </summary>
        private readonly IvCloudClientManager _miviVelClientManager;

        /// <summary>
        /// Zero-based page last loaded. Next increments it before fetching and rolls it back when
        /// the page is empty. Prev decrements it. Search and Refresh reset it to 0.
        /// </summary>
        private int _pageIndex;
        /// <summary>
        /// Prev starts disabled because the list opens at page 0.
        /// </summary>
        private bool _prevEnabled;
        private bool _nextEnabled = true;
        private string _userName;
        private string _searchVideoStr;
        private byte[] _accountHeadIconSource;
        private string _connectionStatusDescription;

        private bool _isAllCheck;

        private string htmlUrl;

        #endregion

        #region Command

        public ButtonCommand AddCommand { get; }


        public ButtonCommand SearchCommand { get; }

        public ButtonCommand EditCommand { get; }

        public ButtonCommand DeleteCommand { get; }

        public ButtonCommand PrevCommand { get; }

        public ButtonCommand NextCommand { get; }

        public ButtonCommand BatchExportCommand { get; }

        public ButtonCommand RefreshCommand { get; }

        public ButtonCommand ChangeAccountCommand { get; }

        public VideoTransferListViewModel VideoTransferListPageViewModel { get; }

        public ObservableCollection<UploadVideoModel> VideoList { get; set; }

        public ButtonCommand PaidDetailCommand { get; }

        public ButtonCommand StatisticsCommand { get; }

        /// <summary>
        /// When false, setting IsAllCheck changes only the header flag and leaves each item's
        /// IsCheck as it is.
        /// </summary>
        public bool IsClickAll { get; set; } = true;

        public ButtonCommand QRCodeExportCommand { get; }

        #endregion

        #region ViewModelProperty

        /// <summary>
        /// Gets or sets the account head icon source
        /// </summary>
        /// <value>
        /// The account head icon source.
        /// </value>
        public byte[] AccountHeadIconSource
        {
            get { return _accountHeadIconSource; }
            private set
            {
                _accountHeadIconSource = value;
                OnPropertyChanged(() => AccountHeadIconSource);
            }
        }

        public string SearchVideoStr
        {
            get { return _searchVideoStr; }
            set
            {
                _searchVideoStr = value;
                OnPropertyChanged(() => SearchVideoStr);
            }
        }


        public bool PrevEnabled
        {
            get { return _prevEnabled; }
            set
            {
                _prevEnabled = value;
                OnPropertyChanged(() => PrevEnabled);
            }
        }

        public bool NextEnabled
        {
            get { return _nextEnabled; }
            set
            {
                _nextEnabled = value;
                OnPropertyChanged(() => NextEnabled);
            }
        }

        /// <summary>
        /// Acts only on a real change. With IsClickAll true, the new value is copied onto every
        /// item in VideoList.
        /// </summary>
        public bool IsAllCheck
        {
            get { return _isAllCheck; }
            set
            {
                if (value != _isAllCheck)
                {
                    _isAllCheck = value;
                    if (IsClickAll)
                    {
                        foreach (var item in VideoList)
                        {
                            item.IsCheck = value;
                        }
                    }
                    OnPropertyChanged(() => IsAllCheck);
                }
            }
        }


        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        public string UserName
        {
            get { return _userName; }
            private set
            {
                _userName = value;
                OnPropertyChanged(() => UserName);
            }
        }

        /// <summary>
        /// Gets or sets the connection status description.
        /// </summary>
        /// <value>
        /// The connection status description.
        /// </value>
        public string ConnectionStatusDescription
        {
            get { return _connectionStatusDescription; }
            set
            {
                // Raises the change notification only when the text actually differs.
                if (_connectionStatusDescription != value)
                {
                    _connectionStatusDescription = value;
                    OnPropertyChanged(() => ConnectionStatusDescription);
                }
            }
        }
        #endregion

        #region Constructor

        public MainPageViewModel()
        {
            // Hidden until AfterOnLogin succeeds. Both relogin handlers ignore events while
            // IsVisible is false.
            IsVisible = false;
            VideoTransferListPageViewModel = new VideoTransferListViewModel();
            // Add and Edit share one handler. The command parameter decides between a new video
            // and editing an existing one.
            AddCommand = new ButtonCommand(OnAddOrEditCommand, "");
            EditCommand = new ButtonCommand(OnAddOrEditCommand, "");
            // Search reuses GetVideoList, which loads page 0 filtered by the current
            // SearchVideoStr.
            SearchCommand = new ButtonCommand(GetVideoList, "");
            DeleteCommand = new ButtonCommand(OnDeleteCommand, "");
            PrevCommand = new ButtonCommand(OnPrevCommand, "");
            NextCommand = new ButtonCommand(OnNextCommand, "");
            BatchExportCommand = new ButtonCommand(OnBatchExportCommand, "");
            RefreshCommand = new ButtonCommand(OnRefreshCommand, "");
            ChangeAccountCommand = new ButtonCommand(OnChangeAccountCommand, "");
            PaidDetailCommand = new ButtonCommand(OnPaidDetailCommand, "");
            StatisticsCommand = new ButtonCommand(OnStatisticsCommand, "");
            QRCodeExportCommand = new ButtonCommand(OnQRCodeExportCommand, "");


            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _loginManager = AppManager.Instance.GetManager<ILoginManager>();
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            // Detached again in Dispose.
            _miviVelClientManager.AccountRelogining += OnConnectionOffLine;
            _miviVelClientManager.AccountRelogin += OnAccountRelogin;
            htmlUrl = $"http://{_miviVelClientManager.ServerUrl.Split(':')[0]}/video.html?c=";
            // ShowLoginPage is async void, so the constructor returns before the login has
            // finished.
            ShowLoginPage(AppManager.Instance.Args);
        }

        private void OnBatchExportCommand(object obj)
        {
            // Collects the checked videos. A null VideoList gives null here, which leads to the
            // "not selected" hint.
            var cheeckList = VideoList?.Where(a => a.IsCheck)?.ToList();
            if (cheeckList != null && cheeckList.Count > 0)
            {
                using (System.Windows.Forms.SaveFileDialog fileDialog =
                        new System.Windows.Forms.SaveFileDialog { })
                {
                    // Timestamped name used both as the default zip name and as the name of the
                    // cache subfolder.
                    var fileName = $"FenritorQRcode{DateTime.Now:yyyy-MM-dd-HHmmss}";
                    fileDialog.FileName = fileName;
                    fileDialog.Filter = "(*.zip)|*.zip";
                    if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                    // The PNGs are staged in cache/<fileName> under the application's base
                    // directory, zipped to the chosen path, and then the whole cache folder is
                    // removed.
                    var cachePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache");
                    var QRPath = Path.Combine(cachePath, fileName);
                    try
                    {
                        if (!Directory.Exists(QRPath))
                        {
                            Directory.CreateDirectory(QRPath);
                        }
                        foreach (var item in cheeckList)
                        {
                            // Files are named after titles; a second checked video with the same
                            // title adds its id, so each video keeps its own PNG in the zip.
                            var name = $"{item.Title}.png";
                            // For example, two checked videos titled "Intro" with ids 7 and 9
                            // produce "Intro.png" and "Intro_9.png".
                            if (File.Exists(Path.Combine(QRPath, name)))
                            {
                                name = $"{item.Title}_{item.Id}.png";
                            }
                            var destPath = Path.Combine(QRPath, name);

                            var content = htmlUrl + item.Id;
                            QRCodeHelper.CreateQR(10, content, QRCodeHelper.GetLogoBitmap(), destPath);
                        }
                        ZipHelper.Zips(QRPath, fileDialog.FileName);
                        if (Directory.Exists(cachePath))
                        {
                            // Deletes the entire cache folder, not only QRPath. If an earlier step
                            // throws, the folder is left in place.
                            Directory.Delete(cachePath, true);
                        }
                        _uiManager.ShowHintMessage("ExportSuccess");
                       
                    }
                    catch (Exception)
                    {
                       // Any failure while creating the folder, drawing a code or zipping ends
                       // here with a hint message.
                       _uiManager.ShowHintMessage("ExportFile");
                    }
                }
            }
            else
            {
                _uiManager.ShowHintMessage("NotSelectedQrCode");
            }
        }

            private void OnQRCodeExportCommand(object obj)
        {
            // Acts only when the parameter is an UploadVideoModel. Any other parameter does
            // nothing.
            if(obj is UploadVideoModel info)
            {
                using (System.Windows.Forms.SaveFileDialog fileDialog =
                                       new System.Windows.Forms.SaveFileDialog { })
                {
                    fileDialog.Filter = "图像文件(*.png)|*.png|图像文件(*.jpg)|*.jpg|图像文件(*.bmp)|*.bmp";
                    // The title is the default file name, and the QR content is the URL prefix
                    // followed by the video id.
                    fileDialog.FileName = info.Title;
                    if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                    var content = htmlUrl+ info.Id;
                    QRCodeHelper.CreateQR(10,content, QRCodeHelper.GetLogoBitmap(), fileDialog.FileName);
                    _uiManager.ShowHintMessage("ExportSuccess");
                }
            }
        }

        private async void ShowLoginPage(string[] startArgs = null)
        {
            try
            {
                var viewModel = new LoginPageViewModel(startArgs);
                // Without arguments the login page is shown and awaited. With arguments the login
                // runs from the command-line values and no page is shown. Either way AfterOnLogin
                // then checks the result.
                if (startArgs == null || !startArgs.Any())
                {
                    await _uiManager.ShowPageAsync<ILoginPageViewModel>(viewModel, false, true);
                }
                else
                {
                    await viewModel.AutoLoginWithCommadArgs();
                }
                await AfterOnLogin();
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the main page stays hidden.
                Logger.WriteLineError($"ShowLoginPage ex: {ex}");
            }
        }
        #endregion

        #region Implement

        /// <summary>
        /// Detaches the two relogin handlers attached in the constructor.
        /// </summary>
        public override void Dispose()
        {
            _miviVelClientManager.AccountRelogining -= OnConnectionOffLine;
            _miviVelClientManager.AccountRelogin -= OnAccountRelogin;
        }


        #endregion

        #region Private

        /// <summary>
        /// When the relogin completes, the status text is cleared through
        /// LoadDataAfterShowMainPage(true).
        /// </summary>
        private void OnAccountRelogin(object sender, EventArgs eventArgs)
        {
            if (IsVisible == false) return;
            LoadDataAfterShowMainPage(true);
        }

        private void OnConnectionOffLine(object sender, EventArgs eventArgs)
        {
            if (IsVisible == false) return;

              // The status is set on the main dispatcher, where the other bound properties are
              // also updated.
              AppManager.Instance.MainDispatcher.Invoke(() =>
              {
                  ConnectionStatusDescription = "AccountRelogining";
              });
        }

        private void OnAddOrEditCommand(object o)
        {
            if (o is UploadVideoModel info)
            {
                // Editing passes the video id and its creator. ShowDialog blocks until the window
                // closes.
                new AddVideoWindow(info.Id, info.CreatorId).ShowDialog();
            }
            else
            {
                new AddVideoWindow().ShowDialog();
            }
        }

        private void OnDeleteCommand(object o)
        {
            // Nothing happens unless the user confirms with Ok.
            var reuslt = _uiManager.ShowMessageBox(TranslateHelper.Translate("PromptMessage"), TranslateHelper.Translate("ConfirmDeletion"), MessageBoxButtonEnum.OkCancel);

            if (reuslt != Managers.MessageBoxResult.Ok) return;
            if(o is UploadVideoModel info)
            {
                // The row is removed from the shown list first, then the server is asked to delete
                // the video.
                VideoList.Remove(info);
                _miviVelClientManager.DeleteVideo(info.Id);
            }
            _uiManager.ShowHintMessage("DeleteSuccessfully"); 
        }


        private async void OnPrevCommand(object o)
        {
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = true);
            // The check runs before the decrement. For example, at index 1 Prev is disabled and
            // page 0 loads. At index 3, page 2 loads and Prev stays enabled.
            if (_pageIndex < 2)
            {
                PrevEnabled = false;
            }
            // The pre-decrement makes the request use the new page index.
            VideoList = await _miviVelClientManager.GetVideoList(SearchVideoStr ?? string.Empty, --_pageIndex, 20);
            // Resets the header checkbox for the new page. This pushes false to the items only
            // when the flag actually changes.
            IsAllCheck = false;
            // The VideoList setter does not notify, so the change is raised by hand after each
            // reload.
            OnPropertyChanged("VideoList");
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
        }

        private async void OnNextCommand(object o)
        {
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = true);
            // The pre-increment requests the next page. An empty or null result means the previous
            // page was the last one, so the index is restored and the current list is kept.
            var list = await _miviVelClientManager.GetVideoList(SearchVideoStr ?? string.Empty, ++_pageIndex, 20);
            if (list == null || list.Count < 1)
            {
                _pageIndex--;
                _uiManager.ShowHintMessage(TranslateHelper.Translate("IsLastPage"));
            }
            else
            {
                // Any page reached through Next has an index of at least 1, so Prev becomes
                // available.
                PrevEnabled = true;
                VideoList = list;
                IsAllCheck = false;
                OnPropertyChanged("VideoList");

            }
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
        }

        private void OnPaidDetailCommand(object o)
        {
             if(o is UploadVideoModel info)
            {
                new PaidDetailWindow(info.Id).ShowDialog();
            }
        }

        private void OnStatisticsCommand(object o)
        {
            if (o is UploadVideoModel info)
            {
                new StatisticsWindow(info.Id,info.Title).ShowDialog();
            }
        }

        private async Task AfterOnLogin()
        {
            try
            {
                // The login state is read only after the login page or the automatic login has
                // returned.
                if (_loginManager.Logined)
                {                   
                    Logger.WriteLineInfo("Begin MainPageViewModel OnLogin ");

                    // Settings are loaded first so that the upload manager is initialised with
                    // them before the page appears.
                    await LoadLocalDataBeforeShowMainPage();

                    // The visibility change and the first fetch run on the main dispatcher.
                    AppManager.Instance.MainDispatcher.Invoke(() =>
                    {
                        IsVisible = true;
                        GetVideoList(null);
                    });

                    // The status is cleared only while the client manager reports a connection.
                    if (_miviVelClientManager.IsConnected) LoadDataAfterShowMainPage(false);

                    Logger.WriteLineInfo("End MainPageViewModel OnLogin ");
                }
                else
                {
                    Logger.WriteLineInfo("miviVel.Video.Management Login failed!");
                    // A failed login ends the application instead of leaving a hidden main page.
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineInfo($"MainPage OnLogin ex: {ex} ");
            }
        }
  
        private async void GetVideoList(object o)
        {
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = true);
             // Search always restarts at page 0 with the current filter text, or an empty one when
             // it is null.
             VideoList = await _miviVelClientManager.GetVideoList(SearchVideoStr ?? string.Empty, 0, 20);
            _pageIndex = 0;
            PrevEnabled = false;
            OnPropertyChanged("VideoList");
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
        }

        private async void OnRefreshCommand(object o)
        {
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = true);
            // Refresh ignores the search text, loads the unfiltered first page and then clears
            // SearchVideoStr so that the box matches the list.
            VideoList = await _miviVelClientManager.GetVideoList(string.Empty, 0, 20);
            _pageIndex = 0;
            PrevEnabled = false;
            SearchVideoStr = string.Empty;
            OnPropertyChanged("VideoList");
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
        }

        private void OnChangeAccountCommand(object o)
        {
            // Hides the page, so relogin events are ignored until the next successful login sets
            // IsVisible again.
            IsVisible = false;
            _loginManager.LogOffAsync(true, true);
            // Called without arguments, so the interactive login page is shown.
            ShowLoginPage();
        }

        public  async Task LoadLocalDataBeforeShowMainPage()
        {
            // Server settings are used when they name a StorageProvider. Otherwise settings are
            // built from the AppKey and AppSecret application settings, with fixed default text
            // when a key is absent.
            var videoSettingInfo = await _miviVelClientManager.GetVideoSettingInfoFromServerAsync();
            if (videoSettingInfo != null && !string.IsNullOrEmpty(videoSettingInfo.StorageProvider))
            {
                Config.VideoSettingInfo = videoSettingInfo;
            }
            else
            {
                var appKey = ConfigurationManager.AppSettings["AppKey"] ?? "YOUR_APP_KEY";
                var appSecret = ConfigurationManager.AppSettings["AppSecret"] ?? "YOUR_APP_SECRET";
                var info = new VideoSettingInfo("Netease", "https://mivivel.163.com", appKey, appSecret);
                videoSettingInfo = info;
                  
            }
            // The chosen settings are stored in Config before the upload manager is initialised,
            // and that is followed by its GetUploadList call.
            Config.VideoSettingInfo = videoSettingInfo;
            var _videoUploadManager = AppManager.Instance.GetManager<IVideoInfoManager>();
            _videoUploadManager.Initialize();
            _videoUploadManager.GetUploadList();
        }
        
        /// <summary>
        /// Does nothing unless updateConnectionStatus is true. In that case it clears the status
        /// text on the main dispatcher.
        /// </summary>
        public void LoadDataAfterShowMainPage(bool updateConnectionStatus = false)
        {
            try
            {
                if (updateConnectionStatus)
                {
                    AppManager.Instance.MainDispatcher.Invoke(() =>
                    {
                        ConnectionStatusDescription = string.Empty;
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineInfo($"LoadDataAfterShowMainPage ex: {ex} ");
            }
        }
        #endregion
    }
}
