/*
 * Backs a modal page that either creates a video upload or edits an existing video's title,
 * description, poster, permission, price and categories. The parameterless constructor starts a
 * new video with the built-in default poster. The other constructor takes a video id and creator
 * id and loads that video's stored settings. Choosing a permission triggers searches that fill the
 * user, user group, course or class pick lists, and the show-more command adds further pages to
 * them. Submitting runs a chain of checks and then passes everything to the video info manager's
 * upload call. Category check boxes may open a second-level label window whose handlers write back
 * into this model.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using miviVel.Video.Management.Helpers;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.Models;
using miviVel.Video.Management.Utilities;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Storage.Download;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Infrastructures.OrderForms;
using miviVel.Video.Management.Views;

namespace miviVel.Video.Management.ViewModels
{
    using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;

    public class AddVideoViewModel : ModalPageViewModel, IDisposable
    {
        /// <summary>
        /// Page size for every link-item search. Page 0 fills a list, and the show-more handler
        /// derives the next page index from it.
        /// </summary>
        const int _pageSize = 10;
        /// <summary>
        /// Empty or null means a new video. This choice selects the branch in InitDataAsync and
        /// NeedVideo, and decides whether submit requires a local file and whether the
        /// duplicate-name check runs.
        /// </summary>
        public string VideoId { get; set; }

        /// <summary>
        /// Only the edit constructor sets this. Submit compares VideoPath against it to tell "no
        /// new file chosen" apart from a real local path. ShowSelectFile compares against it so the
        /// URL is never used as a dialog folder.
        /// </summary>
        public string VideoUrl { get; set; }

        public string VideoTitle
        {
            get { return _videoTitle; }
            set { _videoTitle = value; OnPropertyChanged(() => VideoTitle); }
        }

        public string VideoDescription
        {
            get { return _videoDescription; }
            set { _videoDescription = value; OnPropertyChanged(() => VideoDescription); }
        }

        public byte[] PosterBytes
        {
            get { return _posterBytes; }
            set { _posterBytes = value; OnPropertyChanged(() => PosterBytes); }
        }

        public string PosterPath
        {
            get { return _posterPath; }
            // Picking a file reads it completely into a new buffer and makes that buffer the
            // poster. An empty or whitespace path, such as the one a cancelled dialog returns,
            // leaves PosterBytes unchanged.
            set
            {
                _posterPath = value;
                if (!string.IsNullOrWhiteSpace(_posterPath))
                {
                    // The file is opened right here, so a path that cannot be opened throws out of
                    // the setter and leaves PosterBytes as it was.
                    var fileStream = new FileInfo(_posterPath).OpenRead();
                    var count = Convert.ToInt32(fileStream.Length);
                    // The buffer is one byte longer than the file, so a 1000-byte image gives a
                    // PosterBytes length of 1001. The 1 MB poster check at submit counts this
                    // extra byte.
                    var bytes = new byte[fileStream.Length + 1];
                    fileStream.Read(bytes, 0, count);
                    fileStream.Close();

                    PosterBytes = bytes;
                }
                OnPropertyChanged(() => PosterPath);
            }
        }

        public string VideoPath
        {
            get { return _videoPath; }
            set { _videoPath = value; OnPropertyChanged(() => VideoPath); }
        }

        public ObservableCollection<CurrencyType> CurrencyTypes { get; set; }

        public ObservableCollection<CurrencyTypeWithFreeTag> CurrencyTypeWithFreeTags { get; set; }

        public CurrencyType SelectedCurrencyType
        {
            get { return _selectedCurrencyType; }
            set
            {
                _selectedCurrencyType = value;
                OnPropertyChanged(() => SelectedCurrencyType);
            }
        }
        /// <summary>
        /// The free-tag hook runs before the change notification, so switching to Free has already
        /// emptied Price when bindings refresh.
        /// </summary>
        public CurrencyTypeWithFreeTag SelectedCurrencyTypeWithFreeTag
        {
            get { return _selectedCurrencyTypeWithFreeTag; }
            set
            {
                _selectedCurrencyTypeWithFreeTag = value;
                OnSelectedCurrenctTypeChanged(value);
                OnPropertyChanged(() => SelectedCurrencyTypeWithFreeTag);
            }
        }

        /// <summary>
        /// Only Free clears the price. Switching to NotFree keeps whatever text Price already
        /// holds.
        /// </summary>
        private void OnSelectedCurrenctTypeChanged(CurrencyTypeWithFreeTag currencyTypeWithFreeTag)
        {
            if (currencyTypeWithFreeTag == CurrencyTypeWithFreeTag.Free)
            {
                Price = string.Empty;
            }
        }

        public string Price
        {
            get { return _price; }
            set
            {
                _price = value;
                OnPropertyChanged(() => Price);
            }
        }

        public ObservableCollection<OptionViewModel<VideoPermissions>> Permissions { get; set; }

        public OptionViewModel<VideoPermissions> SelectedPermission
        {
            get
            {
                return _selectedPermission;
            }
            set
            {
                // Assigning the same option again does nothing. A new option starts the matching
                // link-item searches, so the lists are refreshed each time the permission changes.
                if (_selectedPermission != value)
                {
                    _selectedPermission = value;
                    OnPropertyChanged(() => SelectedPermission);
                    if (_selectedPermission.Value == VideoPermissions.LinkOnlineCourse)
                    {
                        // Runs through the command that the constructors bind to
                        // OnSearchButtonClickAsync. That method is async void, so these calls
                        // return at their first await and the searches overlap.
                        SearchButtonCommand.Execute(VideoLinkItemType.Course);
                    }
                    if (_selectedPermission.Value == VideoPermissions.Private)
                    {
                        // Private links users and user groups, so both lists are refreshed. Each
                        // refresh clears its own AllItems first.
                        SearchButtonCommand.Execute(VideoLinkItemType.User);
                        SearchButtonCommand.Execute(VideoLinkItemType.UserGroup);
                    }

                    if (_selectedPermission.Value == VideoPermissions.AssignedClass)
                    {
                        // Categories are hidden for class-restricted videos, and the category
                        // summary text is cleared. The individual VideoCategoryOptions selections
                        // are left as they are.
                        CategoryVisibility = false;
                        SelectedVideoCategories = string.Empty;
                        SearchButtonCommand.Execute(VideoLinkItemType.Class);
                    }
                    else
                    {
                        // Every other permission shows categories again. The getter still hides
                        // them whenever PermissionSelection is false.
                        CategoryVisibility = true;
                    }
                }
            }
        }
        /// <summary>
        /// Stores the category visibility requested by the permission setter. The
        /// CategoryVisibility getter combines it with PermissionSelection.
        /// </summary>
        private bool _categoryVisibility = true;
        /// <summary>
        /// True while no video id is set, that is, when the page is creating a new video.
        /// </summary>
        public bool NeedVideo
        {
            get { return string.IsNullOrWhiteSpace(VideoId); }
        }

        /// <summary>
        /// Each of these four lists keeps AllItems for search results and SelectedItems for the
        /// chosen entries. SubmitAsync sends only the SelectedItems of the lists that match the
        /// permission.
        /// </summary>
        public VideoLinkItemsViewModel VideoLinkUsersViewModel { get; set; }

        public VideoLinkItemsViewModel VideoLinkUserGroupsViewModel { get; set; }

        public VideoLinkItemsViewModel VideoLinkCoursesViewModel { get; set; }

        public VideoLinkItemsViewModel VideoLinkClassViewModel { get; set; }

        #region Command

        public ButtonCommand SelectPosterCommand { get; }

        public ButtonCommand SelectVideoCommand { get; }

        /// <summary>
        /// Expects a VideoLinkItemType parameter. OnSearchButtonClickAsync ignores any other
        /// parameter, and ShowMoreCommand does the same.
        /// </summary>
        public ButtonCommand SearchButtonCommand { get; }

        public ButtonCommand ShowMoreCommand { get; }
        #endregion
        /// <summary>
        /// 視訊類別選項
        /// </summary>
        public ObservableCollection<VideoCategoryViewModel> VideoCategoryOptions { get; }

        /// <summary>
        /// 視訊類別選中選項
        /// </summary>
        public string SelectedVideoCategories
        {
            get
            {
                return _selectedVideoCategories;
            }
            // Holds the names of the chosen categories joined with ';', for example "News;Sports".
            // It is written only by InitDataAsync, the permission setter and the category
            // handlers.
            private set
            {
                _selectedVideoCategories = value;
                OnPropertyChanged(() => SelectedVideoCategories);
            }
        }
        /// <summary>
        /// 選擇的二級類別
        /// </summary>
        public List<VideoCategoryModel> VideoSecoundCategoryOptions { get; set; }
        /// <summary>
        /// 视频类别全选
        /// </summary>
        public bool SelectAllVideoCategories
        {
            get
            {
                return _selectAllVideoCategories;
            }
            // The field is assigned before the loop. Any SelectedChanged handler that runs while
            // the options are toggled therefore already sees the new select-all value.
            set
            {
                if (_selectAllVideoCategories != value)
                {
                    _selectAllVideoCategories = value;
                    // Every option is forced to the same state. This is why the category handlers
                    // update the backing field directly and raise the change themselves instead of
                    // calling this setter.
                    foreach (var videoCategoryViewModel in VideoCategoryOptions)
                    {
                        videoCategoryViewModel.IsSelected = value;
                    }
                    OnPropertyChanged(() => SelectAllVideoCategories);
                }
            }
        }

        #region Fields
        private IUIManager _uIManager;
        private IvCloudClientManager _miviVelClientManager;
        string _selectedVideoCategories;
        bool _selectAllVideoCategories;
        /// <summary>
        /// The title as loaded from the server. If the edited title still equals it after trimming,
        /// submit skips the duplicate-name check.
        /// </summary>
        string _oldTitle;
        CurrencyType _selectedCurrencyType;
        CurrencyTypeWithFreeTag _selectedCurrencyTypeWithFreeTag;
        string _price;
        OptionViewModel<VideoPermissions> _selectedPermission;
        /// <summary>
        /// The creator id from the edit constructor, or empty for a new video. It is passed to the
        /// class searches and becomes the upload CreatorId only when the permission is
        /// AssignedClass.
        /// </summary>
        string _videoCreatorId;
        #endregion

        /// <summary>
        /// These start as empty values rather than null, so Trim, Length and the string comparisons
        /// in submit work before the user enters anything.
        /// </summary>
        private string _videoTitle = string.Empty;
        private string _videoDescription = string.Empty;
        private byte[] _posterBytes = new byte[] { };
        private string _posterPath = string.Empty;
        private string _videoPath = string.Empty;

        /// <summary>
        /// Kept in a field so the close and select handlers can reach the window's view model to
        /// unsubscribe and to close it.
        /// </summary>
        SelectLabelWindow selectLabelWindow;
        /// <summary>
        /// The top-level category whose check opened the label window. Null means no choice is
        /// pending, and OnCloseSelectWindow treats that as nothing to do.
        /// </summary>
        VideoCategoryViewModel CurrentSelectVideoCategoryViewModel;

        /// <summary>
        /// Creates a page for a new video. It fills the option lists, loads the default poster, and
        /// starts loading the category list.
        /// </summary>
        public AddVideoViewModel()
        {
            VideoLinkUsersViewModel = new VideoLinkItemsViewModel(VideoLinkItemType.User);
            VideoLinkUserGroupsViewModel = new VideoLinkItemsViewModel(VideoLinkItemType.UserGroup);
            // The course list is built here with the UserGroup item type. The course searches
            // still fill it through the Course branch of the search handlers.
            VideoLinkCoursesViewModel = new VideoLinkItemsViewModel(VideoLinkItemType.UserGroup);
            VideoLinkClassViewModel = new VideoLinkItemsViewModel(VideoLinkItemType.Class);
            VideoCategoryOptions = new ObservableCollection<VideoCategoryViewModel>();

            SelectPosterCommand = new ButtonCommand(OnSelectPosterClick);
            SelectVideoCommand = new ButtonCommand(OnSelectVideoClick);
            SearchButtonCommand = new ButtonCommand(OnSearchButtonClickAsync);
            ShowMoreCommand = new ButtonCommand(OnExecuteShowMoreAsync);

            _uIManager = AppManager.Instance.GetManager<IUIManager>();
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            InitPermissions();

            // The default poster is read from the application's packed resources into a buffer
            // sized to the stream length. The stream is then rewound to its start.
            var defaultCoverStream = App.GetResourceStream(
             new Uri(@"../Resources/Images/DefaultCoursePoster.png", UriKind.Relative))?.Stream;
            var defaultBuffer = new byte[defaultCoverStream.Length];
            defaultCoverStream.Read(defaultBuffer, 0, defaultBuffer.Length);
            defaultCoverStream.Seek(0, SeekOrigin.Begin);

            PosterBytes = defaultBuffer;
            // InitDataAsync is async void. The constructor returns once it reaches its first
            // await, and the rest of the loading finishes later.
            InitDataAsync();
            _videoCreatorId = string.Empty;
        }
        public bool RegularOnly => AppManager.Instance.RegularOnly;

        /// <summary>
        /// The exact opposite of RegularOnly. It disables permission choice and category display
        /// for regular-only sessions.
        /// </summary>
        public bool PermissionSelection => !AppManager.Instance.RegularOnly;

        public bool CategoryVisibility
        {
            // Categories show only when permission choice is allowed and the current permission
            // has not hidden them.
            get => PermissionSelection && _categoryVisibility;
            set
            {
                _categoryVisibility = value;
                OnPropertyChanged(() => CategoryVisibility);
            }
        }

        /// <summary>
        /// Creates a page for editing an existing video. No default poster is loaded, so the poster
        /// stays empty unless the server provides one.
        /// </summary>
        public AddVideoViewModel(string videoId, string creatorId)
        {
            VideoLinkUsersViewModel = new VideoLinkItemsViewModel(VideoLinkItemType.User);
            VideoLinkUserGroupsViewModel = new VideoLinkItemsViewModel(VideoLinkItemType.UserGroup);
            VideoLinkCoursesViewModel = new VideoLinkItemsViewModel(VideoLinkItemType.UserGroup);
            VideoLinkClassViewModel = new VideoLinkItemsViewModel(VideoLinkItemType.Class);
            VideoCategoryOptions = new ObservableCollection<VideoCategoryViewModel>();

            SelectPosterCommand = new ButtonCommand(OnSelectPosterClick);
            SelectVideoCommand = new ButtonCommand(OnSelectVideoClick);
            SearchButtonCommand = new ButtonCommand(OnSearchButtonClickAsync);
            ShowMoreCommand = new ButtonCommand(OnExecuteShowMoreAsync);

            _uIManager = AppManager.Instance.GetManager<IUIManager>();
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();

            InitPermissions();

            VideoId = videoId;
            VideoUrl = "http://" + _miviVelClientManager.ServerUrl.Split(':')[0] + "/video.html?c=" + videoId;
            InitDataAsync();
            _videoCreatorId = creatorId;
        }

        #region init
        /// <summary>
        /// Fills the permission, currency and free-tag lists and picks their defaults. Each
        /// assignment goes through a property setter, so the first permission's searches and the
        /// Free price clearing both run here.
        /// </summary>
        public void InitPermissions()
        {
            Permissions = new ObservableCollection<OptionViewModel<VideoPermissions>>();

            // Enum.GetValues can repeat a value when two enum names share it. Distinct compares
            // the boxed values, so each value becomes only one option.
            foreach (var obj in Enum.GetValues(typeof(VideoPermissions)).Cast<object>().Distinct())
            {
                if (obj is VideoPermissions permission)
                {
                    string desc = string.Empty;

                    switch (permission)
                    {
                        case VideoPermissions.Public:
                            desc = TranslateHelper.Translate("Public");
                            break;

                        case VideoPermissions.Private:
                            desc = TranslateHelper.Translate("Private");
                            break;

                        case VideoPermissions.LinkOnlineCourse:
                            desc = TranslateHelper.Translate("LinkOnlineCourse");
                            break;

                        case VideoPermissions.FeeCourse:
                            desc = TranslateHelper.Translate("FeeCourse");
                            break;

                        case VideoPermissions.AdminAvailable:
                            desc = TranslateHelper.Translate("AdminAvailable");
                            break;
                        case VideoPermissions.AssignedClass:
                            desc = TranslateHelper.Translate("VisibleOnlyToTheSelectedClass");
                            break;
                        // Any enum value without a translated label here is left out of the list,
                        // so it can never be selected.
                        default:
                            continue;
                    }
                    Permissions.Add(new OptionViewModel<VideoPermissions>(desc, permission));
                }
            }

            // Selects the first listed permission through its setter, which can already start
            // link-item searches during construction.
            SelectedPermission = Permissions.FirstOrDefault();

            //价格类型
            CurrencyTypes = new ObservableCollection<CurrencyType>();
            CurrencyTypeWithFreeTags = new ObservableCollection<CurrencyTypeWithFreeTag>();
            // Every CurrencyType and CurrencyTypeWithFreeTag value is offered, in the order
            // Enum.GetValues returns them.
            foreach (object currencyType in Enum.GetValues(typeof(CurrencyType)))
            {
                if (currencyType is CurrencyType)
                {
                    var currency = (CurrencyType)currencyType;
                    CurrencyTypes.Add(currency);
                }
            }
            foreach (object currencyType in Enum.GetValues(typeof(CurrencyTypeWithFreeTag)))
            {
                if (currencyType is CurrencyTypeWithFreeTag)
                {
                    var currency = (CurrencyTypeWithFreeTag)currencyType;
                    CurrencyTypeWithFreeTags.Add(currency);
                }
            }

            // The comparison ignores case through ToLower. A current language of "Chinese" gives
            // RMB, and any other language gives USD.
            SelectedCurrencyType = TranslateHelper.CurrentLanguage.ToLower() == "chinese" ?
                CurrencyType.RMB : CurrencyType.USD;
            SelectedCurrencyTypeWithFreeTag = CurrencyTypeWithFreeTag.Free;

        }

        /// <summary>
        /// Edit mode fetches the video, downloads its poster off the dispatcher, and then applies
        /// every field on the dispatcher. New-video mode only loads the top-level categories. In
        /// both modes a regular-only session is then switched to AssignedClass.
        /// </summary>
        private async void InitDataAsync()
        {
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = true);
            if (!string.IsNullOrEmpty(VideoId))
            {
                var videoInfo = await _miviVelClientManager.GetVideoInfoById(VideoId);
                // If the lookup finds nothing, the busy flag is cleared and the method returns.
                // The page keeps its defaults, and the regular-only switch below is skipped.
                if (videoInfo == null)
                {
                    AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
                    return;
                }

                var posterBytes = new byte[] { };
                if (!string.IsNullOrWhiteSpace(videoInfo.Poster))
                {
                    var posterId = videoInfo.Poster;
                    try
                    {
                        // The download result is either an in-memory ByteBuffer or a FileBuffer.
                        // The FileBuffer case is read in full and its file is deleted afterwards.
                        var buffer = DownloadHelper.GetFile(posterId, string.Empty, null, null);
                        var downloadBuffer = buffer as ByteBuffer;
                        if (downloadBuffer != null)
                        {
                            posterBytes = downloadBuffer.GetBytes();

                        }
                        else
                        {
                            var fileBuffer = buffer as FileBuffer;
                            if (fileBuffer != null)
                            {
                                posterBytes = fileBuffer.ReadBytes(0, fileBuffer.Size);
                                fileBuffer.DeleteFile();
                            }
                            Logger.WriteLineWarn($"Get file size large than 4M (AddVideoViewModel) token:{posterId}");
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError($"Get server video poster Id:{posterId} ,error:{ex}");
                    }

                }
                AppManager.Instance.MainDispatcher.Invoke(() =>
                {
                    VideoTitle = videoInfo.Title;
                    _oldTitle = videoInfo.Title;
                    VideoDescription = videoInfo.Description;
                    PosterBytes = posterBytes;
                    if (!string.IsNullOrEmpty(VideoUrl))
                    {
                        VideoPath = VideoUrl;
                    }
                    // First requires the stored permission to be one of the options built in
                    // InitPermissions. Setting it here also runs the permission setter's searches.
                    SelectedPermission = Permissions.First((x) => x.Value == videoInfo.Permissions);


                    var per = _selectedPermission.Value;
                    // Only the link items that match the loaded permission are copied into the
                    // selected lists. Items of any other type are ignored.
                    if (per.Equals(VideoPermissions.LinkOnlineCourse))
                    {
                        if (videoInfo.VideoLinkItems != null)
                        {
                            foreach (var item in videoInfo.VideoLinkItems.Where(x => x.ItemType == VideoLinkItemType.Course))
                            {
                                VideoLinkCoursesViewModel.SelectedItems.Add(item);
                            }
                        }
                    }
                    else if (per.Equals(VideoPermissions.Private))
                    {
                        if (videoInfo.VideoLinkItems != null)
                        {
                            foreach (var item in videoInfo.VideoLinkItems.Where(x => x.ItemType == VideoLinkItemType.User))
                            {
                                VideoLinkUsersViewModel.SelectedItems.Add(item);
                            }
                            foreach (var item in videoInfo.VideoLinkItems.Where(x => x.ItemType == VideoLinkItemType.UserGroup))
                            {
                                VideoLinkUserGroupsViewModel.SelectedItems.Add(item);
                            }
                        }

                    }
                    else if (per.Equals(VideoPermissions.FeeCourse))
                    {
                        SelectedCurrencyType = videoInfo.CurrencyType;
                        // The price is shown with two decimals, so a stored 12.5 appears as
                        // "12.50".
                        Price = videoInfo.Price.ToString("F2");
                    }
                    else if (per.Equals(VideoPermissions.AssignedClass))
                    {

                        // A positive price means NotFree and zero means Free. Setting Free empties
                        // Price, and the next line writes it back, so a stored 0 shows as "0.00".
                        SelectedCurrencyTypeWithFreeTag = (videoInfo.Price > 0.0F) ?
                          CurrencyTypeWithFreeTag.NotFree : CurrencyTypeWithFreeTag.Free;
                        Price = videoInfo.Price.ToString("F2");

                        if (videoInfo.VideoLinkItems != null)
                        {
                            foreach (var item in videoInfo.VideoLinkItems.Where(x => x.ItemType == VideoLinkItemType.Class))
                            {
                                VideoLinkClassViewModel.SelectedItems.Add(item);
                            }
                        }

                        // Currency and price are applied again after the class items. The last
                        // assignment decides the values shown.
                        SelectedCurrencyType = videoInfo.CurrencyType;
                        Price = videoInfo.Price.ToString("F2");
                    }

                    // This block runs after the permission was set. For AssignedClass, the setter
                    // has just cleared the category text, and the text assigned below replaces
                    // that empty value.
                    if (videoInfo.VideoCategorys != null)
                    {
                        //初始化类别
                        foreach (VideoCategoryModel videoCategoryModel in videoInfo.VideoCategorys)
                        {
                            var videoCategoryViewModel = new VideoCategoryViewModel(videoCategoryModel.Id, videoCategoryModel.Name, videoCategoryModel.IsSelected);
                            // Each option is hooked to the selection handler. Dispose removes
                            // these handlers again.
                            videoCategoryViewModel.SelectedChanged += OnVideoCategorySelectedChanged;
                            VideoCategoryOptions.Add(videoCategoryViewModel);
                        }
                        // When the video has second-level categories, the summary lists their
                        // selected names. Otherwise it lists the selected top-level names, for
                        // example "A;C" when A and C are checked.
                        if (videoInfo.VideoSecoundCategorys != null && videoInfo.VideoSecoundCategorys.Count > 0)
                        {
                            VideoSecoundCategoryOptions = videoInfo.VideoSecoundCategorys;
                            SelectedVideoCategories = string.Join(";", videoInfo.VideoSecoundCategorys.Where(x => x.IsSelected).Select(x => x.Name));
                        }
                        else
                        {
                            SelectedVideoCategories = string.Join(";", videoInfo.VideoCategorys.Where(x => x.IsSelected).Select(x => x.Name));
                        }
                        // All returns true for an empty list, so a video with no categories shows
                        // select-all as checked. The backing field is set directly so no option
                        // gets toggled.
                        _selectAllVideoCategories = VideoCategoryOptions.All(o => o.IsSelected == true);
                        OnPropertyChanged(() => SelectAllVideoCategories);

                    }
                });
            }
            else
            {
                //获取类别数据
                var categoryList = await _miviVelClientManager.GetVideoCategoriesAsync();
                // A null or empty list leaves no category options to choose from.
                if (categoryList != null && categoryList.Count > 0)
                {
                    foreach (VideoCategoryModel videoCategoryModel in categoryList)
                    {
                        var vm = new VideoCategoryViewModel(videoCategoryModel.Id, videoCategoryModel.Name, videoCategoryModel.IsSelected);
                        vm.SelectedChanged += OnVideoCategorySelectedChanged;
                        VideoCategoryOptions.Add(vm);
                    }
                }

                AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
            }

            // Regular-only sessions are forced to the class-restricted permission, which also
            // hides categories and starts a class search.
            if (RegularOnly)
            {
                SelectedPermission = Permissions.FirstOrDefault(x => x.Value == VideoPermissions.AssignedClass);
            }

            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
        }

        #endregion

        #region Command

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure with a translated hint.
        /// If all checks pass, the upload is handed to SubmitAsync.
        /// </summary>
        protected override async void OnExecuteSubmitCommand(object o)
        {
            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = true);
            try
            {
                if (string.IsNullOrWhiteSpace(VideoTitle.Trim()))
                {
                    _uIManager.ShowHintMessage(TranslateHelper.Translate("EnterTheVideoTitle"));
                    AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
                    return;
                }
                // The name check runs for new videos, or for edits whose trimmed title differs
                // from the loaded one. A true result from the server means the name is already
                // taken.
                var isExistTitle = string.IsNullOrEmpty(VideoId) || _oldTitle != VideoTitle.Trim();
                if (isExistTitle)
                {
                    isExistTitle = await _miviVelClientManager.VerifyDuplicateName(VideoTitle.Trim());
                }
                if (isExistTitle)
                {
                    _uIManager.ShowHintMessage(TranslateHelper.Translate("CannotDuplicateName"));
                    AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
                    return;
                }

                // A new video needs a chosen local file. Edits may leave VideoPath at the URL.
                if (string.IsNullOrWhiteSpace(VideoId) && string.IsNullOrEmpty(VideoPath))
                {
                    _uIManager.ShowHintMessage(TranslateHelper.Translate("SelectTheCourseVideo"));
                    AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
                    return;
                }

                // A text file named after the hash helper's result for VideoPath in the recorder
                // folder marks that path as already uploading. If it exists, a second upload of
                // the same path is refused.
                var isExist = File.Exists(Path.Combine(Config.RecorderFileDic, EncryptHelper.ToMD5(VideoPath) + ".txt"));
                if (isExist)
                {
                    _uIManager.ShowHintMessage(TranslateHelper.Translate("UploadVideoAtTheSameTime"));
                    AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
                    return;
                }

                //檢查圖片
                if (PosterBytes.Length > 1048576)
                {
                    _uIManager.ShowHintMessage(TranslateHelper.Translate("PicturesNotExceed1M"));
                    AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
                    return;
                }

                if ((_selectedPermission.Value.Equals(VideoPermissions.FeeCourse)))
                {
                    var price = 0.0F;
                    // The price must parse with the current culture and lie strictly between 0 and
                    // 10000. So "0" and "10000" are refused, and "9999.99" passes.
                    if (!float.TryParse(Price, out price) || price <= 0.0F || price >= 10000.0F)
                    {
                        _uIManager.ShowHintMessage(TranslateHelper.Translate("VideoPriceErrorMessage"));
                        AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
                        return;
                    }
                }

                //判断選擇班級
                if ((_selectedPermission.Value.Equals(VideoPermissions.AssignedClass)))
                {
                    // A class-restricted video needs at least one selected class. When it is
                    // marked Free, the price is not checked.
                    if (this.VideoLinkClassViewModel.SelectedItems.Count == 0)
                    {
                        _uIManager.ShowHintMessage(TranslateHelper.Translate("SelectedClassIsNull"));
                        AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
                        return;
                    }
                    //验证价格区间
                    if (this.SelectedCurrencyTypeWithFreeTag == CurrencyTypeWithFreeTag.NotFree)
                    {
                        var price = 0.0F;
                        if (!float.TryParse(Price, out price) || price <= 0.0F || price >= 10000.0F)
                        {
                            _uIManager.ShowHintMessage(TranslateHelper.Translate("VideoPriceErrorMessage"));
                            AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
                            return;
                        }
                    }

                }


                // SubmitAsync is not awaited. IsBusy, set at the top of this method, stays true
                // until SubmitAsync clears it on success or failure.
                SubmitAsync();
            }
            catch (Exception ex)
            {
                // Only exceptions raised before the hand-off land here. Errors inside SubmitAsync
                // are caught by SubmitAsync itself.
                Logger.WriteLineError($"OnExecuteSubmitCommand error. ex: {ex}");
                AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
            }
        }

        /// <summary>
        /// Builds the upload request and sends it through the video info manager. On success it
        /// records the result and closes the page. On failure it shows a hint and leaves the page
        /// open.
        /// </summary>
        private async void SubmitAsync()
        {
            try
            {
                // This entry is shown in the transfer list for new videos. Its Description holds
                // the trimmed title, and its CreatorId is filled only for class-restricted videos.
                var videoInfoViewModel = new VideoUploadInfoViewModel()
                {
                    Path = VideoPath,
                    Description = VideoTitle.Trim(),
                    Process = "0%",
                    CreatorId = _selectedPermission.Value == VideoPermissions.AssignedClass ? _videoCreatorId : string.Empty
                };

                var videoLinkItems = new List<VideoLinkItemInfo>();
                var currencyType = this.SelectedCurrencyType;
                // Only the pick lists that match the permission contribute link items. Public and
                // the other permissions send an empty list.
                if (SelectedPermission.Value == VideoPermissions.Private)
                {
                    //僅指定學員
                    videoLinkItems.AddRange(VideoLinkUsersViewModel.SelectedItems);
                    videoLinkItems.AddRange(VideoLinkUserGroupsViewModel.SelectedItems);
                }
                else if (SelectedPermission.Value == VideoPermissions.LinkOnlineCourse)
                {
                    //微課程
                    videoLinkItems.AddRange(VideoLinkCoursesViewModel.SelectedItems);
                }
                else if (SelectedPermission.Value == VideoPermissions.AssignedClass)//班級可見
                {
                    videoLinkItems.AddRange(VideoLinkClassViewModel.SelectedItems);
                    // A paid class-restricted video is always sent with RMB, whatever currency is
                    // selected.
                    if (CurrencyTypeWithFreeTag.NotFree == this.SelectedCurrencyTypeWithFreeTag)
                    {
                        currencyType = CurrencyType.RMB;
                    }
                }

                var vm = AppManager.Instance.GetManager<IVideoInfoManager>();

                // When VideoPath still equals VideoUrl, both path arguments are empty strings,
                // meaning no new file goes with the edit. Top-level categories are rebuilt from
                // the checked options, and second-level ones are sent as the selected subset, or
                // as null when that list is null.
                var result = await vm.UploadRecorderAsync(videoInfoViewModel.UploadId,
                    VideoPath == VideoUrl ? string.Empty : VideoPath, VideoTitle.Trim(), VideoDescription, PosterBytes, VideoPath == VideoUrl ? string.Empty : VideoPath, SelectedPermission.Value,
                     videoLinkItems, VideoId, VideoCategoryOptions.Where(x => x.IsSelected)
                      .Select(x => new VideoCategoryModel(x.Id, x.Description, x.IsSelected)).ToList()
                     , currencyType, ConvertHelper.ToFloat(Price), videoInfoViewModel.CreatorId,
                    VideoSecoundCategoryOptions?.Where(x => x.IsSelected).ToList());
                if (result)
                {
                    // Only new uploads get a row, inserted at index 0 so it appears first in the
                    // transfer list. Edits just close the page.
                    if (string.IsNullOrWhiteSpace(VideoId))
                    {
                        var mainViewModel = MainWindow.Instance.ViewModel as MainPageViewModel;
                        AppManager.Instance.MainDispatcher.Invoke(() =>
                        {
                            mainViewModel.VideoTransferListPageViewModel.VideoUploadInfoes.Insert(0,
                                videoInfoViewModel);
                        });
                    }
                    // Result is set before the close request so whoever opened the page can read
                    // that it was submitted.
                    Result = ModalPageResult.Submit;
                    AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
                    OnClosedRequest();
                }
                else
                {
                    AppManager.Instance.MainDispatcher.Invoke(() =>
                    {
                        IsBusy = false;
                        _uIManager.ShowHintMessage(TranslateHelper.Translate("SubmissionFailed"));
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Add video error. ex: {ex}");
                AppManager.Instance.MainDispatcher.Invoke(() =>
                {
                    IsBusy = false;
                    _uIManager.ShowHintMessage(TranslateHelper.Translate("SubmissionFailed"));
                });
            }
        }


        /// <summary>
        /// Rereads the default poster resource in the same way as the parameterless constructor and
        /// replaces the current poster bytes with it.
        /// </summary>
        public void OnUseDefaultCoverClick(object o)
        {
            var defaultCoverStream = App.GetResourceStream(
                new Uri(@"../Resources/Images/DefaultCoursePoster.png", UriKind.Relative))?.Stream;

            var defaultBuffer = new byte[defaultCoverStream.Length];
            defaultCoverStream.Read(defaultBuffer, 0, defaultBuffer.Length);
            defaultCoverStream.Seek(0, SeekOrigin.Begin);

            PosterBytes = defaultBuffer;
        }

        /// <summary>
        /// The current PosterPath is passed as the dialog's starting location. A cancelled dialog
        /// gives an empty path, which leaves the poster bytes as they were.
        /// </summary>
        public void OnSelectPosterClick(object o)
        {
            var fileExtension = TranslateHelper.Translate("ImageFile");
            PosterPath = ShowSelectFile($" {fileExtension}|*.jpg;*.png;*.gif;*.bmp; ",
                PosterPath);
        }

        public void OnSelectVideoClick(object o)
        {
            var fileExtension = TranslateHelper.Translate("VideoFile");
            var path = ShowSelectFile($" {fileExtension}(*.mp4)|*.mp4; ",
                VideoPath);

            // A cancelled dialog returns an empty name, so the previously chosen video or the edit
            // URL is kept.
            VideoPath = string.IsNullOrEmpty(path) ? VideoPath : path;
        }

        /// <summary>
        /// Replaces a list's search results with page 0 for its search text. SelectedItems is
        /// untouched, so earlier picks survive a new search. Errors are logged, and the busy flag
        /// is cleared in every case.
        /// </summary>
        private async void OnSearchButtonClickAsync(object o)
        {
            if (o is VideoLinkItemType)
            {
                var videoLinkItemType = (VideoLinkItemType)o;
                AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = true);
                try
                {
                    if (videoLinkItemType == VideoLinkItemType.Course)
                    {
                        VideoLinkCoursesViewModel.AllItems.Clear();
                        var courseInfos = await _miviVelClientManager.GetCourseInfoAsync(VideoLinkCoursesViewModel.SearchText, 0, _pageSize);
                        if (courseInfos != null)
                        {
                            foreach (var videoLinkItemInfo in courseInfos)
                            {
                                VideoLinkCoursesViewModel.AllItems.Add(videoLinkItemInfo);
                            }
                        }
                    }
                    else if (videoLinkItemType == VideoLinkItemType.UserGroup)
                    {
                        VideoLinkUserGroupsViewModel.AllItems.Clear();
                        var userGroupInfos = await _miviVelClientManager.GetUserGroupInfoAsync(VideoLinkUserGroupsViewModel.SearchText, 0, _pageSize);
                        if (userGroupInfos != null)
                        {
                            foreach (var videoLinkItemInfo in userGroupInfos)
                            {
                                VideoLinkUserGroupsViewModel.AllItems.Add(videoLinkItemInfo);
                            }
                        }
                    }
                    else if (videoLinkItemType == VideoLinkItemType.User)
                    {
                        VideoLinkUsersViewModel.AllItems.Clear();
                        var userInfos = await _miviVelClientManager.GetUserInfoAsync(VideoLinkUsersViewModel.SearchText, 0, _pageSize);
                        if (userInfos != null)
                        {
                            foreach (var videoLinkItemInfo in userInfos)
                            {
                                VideoLinkUsersViewModel.AllItems.Add(videoLinkItemInfo);
                            }
                        }

                    }
                    else if (videoLinkItemType == VideoLinkItemType.Class)
                    {
                        VideoLinkClassViewModel.AllItems.Clear();
                        // Class searches are the only ones scoped by the video's creator id. That
                        // id is empty for new videos.
                        var userClassInfos = await _miviVelClientManager.GetClassInfoAsync(VideoLinkClassViewModel.SearchText, 0, _pageSize, _videoCreatorId);
                        if (userClassInfos != null)
                        {
                            foreach (var videoLinkItemInfo in userClassInfos)
                            {
                                VideoLinkClassViewModel.AllItems.Add(videoLinkItemInfo);
                            }
                        }

                    }

                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"{"PermissionChanged"} error. ex: {ex}");
                }
                finally
                {
                    AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
                }

            }
        }

        /// <summary>
        /// Appends the next page of results to a list without clearing it, using the same search
        /// text as the first page.
        /// </summary>
        private async void OnExecuteShowMoreAsync(object o)
        {
            if (o is VideoLinkItemType)
            {
                var videoLinkItemType = (VideoLinkItemType)o;
                AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = true);
                try
                {
                    if (videoLinkItemType == VideoLinkItemType.Course)
                    {
                        var courseCount = VideoLinkCoursesViewModel.AllItems.Count;
                        // The page index is the item count divided by the page size, rounded up.
                        // For example, 0 items give page 0, 10 give page 1, and 15 give page 2.
                        int pageIndex = courseCount % _pageSize == 0 ? courseCount / _pageSize : courseCount / _pageSize + 1;
                        var courseInfos = await _miviVelClientManager.GetCourseInfoAsync(VideoLinkCoursesViewModel.SearchText, pageIndex, _pageSize);
                        if (courseInfos != null)
                        {
                            foreach (var videoLinkItemInfo in courseInfos)
                            {
                                VideoLinkCoursesViewModel.AllItems.Add(videoLinkItemInfo);
                            }
                        }
                    }
                    else if (videoLinkItemType == VideoLinkItemType.UserGroup)
                    {
                        var userGroupCount = VideoLinkUserGroupsViewModel.AllItems.Count;
                        int pageIndex = userGroupCount % _pageSize == 0 ? userGroupCount / _pageSize : userGroupCount / _pageSize + 1;
                        var userGroupInfos = await _miviVelClientManager.GetUserGroupInfoAsync(VideoLinkUserGroupsViewModel.SearchText, pageIndex, _pageSize);
                        if (userGroupInfos != null)
                        {
                            foreach (var videoLinkItemInfo in userGroupInfos)
                            {
                                VideoLinkUserGroupsViewModel.AllItems.Add(videoLinkItemInfo);
                            }
                        }
                    }
                    else if (videoLinkItemType == VideoLinkItemType.User)
                    {
                        var userCount = VideoLinkUsersViewModel.AllItems.Count;
                        int pageIndex = userCount % _pageSize == 0 ? userCount / _pageSize : userCount / _pageSize + 1;
                        var userInfos = await _miviVelClientManager.GetUserInfoAsync(VideoLinkUsersViewModel.SearchText, pageIndex, _pageSize);
                        if (userInfos != null)
                        {
                            foreach (var videoLinkItemInfo in userInfos)
                            {
                                VideoLinkUsersViewModel.AllItems.Add(videoLinkItemInfo);
                            }
                        }

                    }
                    else if (videoLinkItemType == VideoLinkItemType.Class)
                    {
                        // Class results use the LINQ Count() extension rather than the
                        // collection's Count property, and the page index comes out the same.
                        var classCount = VideoLinkClassViewModel.AllItems.Count();
                        int pageIndex = classCount % _pageSize == 0 ? classCount / _pageSize : classCount / _pageSize + 1;
                        var userClassInfos = await _miviVelClientManager.GetClassInfoAsync(VideoLinkClassViewModel.SearchText, pageIndex, _pageSize, _videoCreatorId);
                        if (userClassInfos != null)
                        {
                            foreach (var videoLinkItemInfo in userClassInfos)
                            {
                                VideoLinkClassViewModel.AllItems.Add(videoLinkItemInfo);
                            }
                        }

                    }

                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"{"PermissionChanged"} error. ex: {ex}");
                }
                finally
                {
                    AppManager.Instance.MainDispatcher.Invoke(() => IsBusy = false);
                }
            }
        }


        /// <summary>
        /// Opens a standard file dialog filtered by the given pattern and returns the chosen name.
        /// The name is empty when the dialog is cancelled or when any exception is logged.
        /// </summary>
        private string ShowSelectFile(string filter, string initialDirectory)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                // In edit mode VideoPath may hold the web URL, so it is never used as the dialog's
                // starting folder.
                if (!initialDirectory.Equals(VideoUrl))
                {
                    openFileDialog.InitialDirectory = initialDirectory;
                }

                openFileDialog.RestoreDirectory = true;
                openFileDialog.Filter = filter ?? string.Empty;

                openFileDialog.ShowDialog();

                return openFileDialog.FileName;
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"ShowSelectFile error:{exception}");
                return string.Empty;
            }
        }
        #endregion

        #region event
        /// <summary>
        /// Runs whenever a top-level category is checked or unchecked. It always refetches that
        /// category's second-level list. It then either opens the label picker or just refreshes
        /// the summary and the select-all flag.
        /// </summary>
        private async void OnVideoCategorySelectedChanged(object sender, EventArgs e)
        {
            var videoCategoryViewModel = sender as VideoCategoryViewModel;
            if (videoCategoryViewModel != null)
            {
                CurrentSelectVideoCategoryViewModel = videoCategoryViewModel;


                VideoSecoundCategoryOptions = await _miviVelClientManager.GetAllFullVideoSecoundCategoriesAsync(videoCategoryViewModel.Id);

                var selectedObj = VideoCategoryOptions.Where(o => o.IsSelected).Select(o => o.Description).ToArray();
                // The picker opens only when this category was just checked, it has second-level
                // entries, select-all is off, and it is now the only checked category.
                if (videoCategoryViewModel.IsSelected && VideoSecoundCategoryOptions != null && VideoSecoundCategoryOptions.Count > 0
                    && !SelectAllVideoCategories
                    && selectedObj.Length == 1
                    )
                {

                    // Both handlers are attached to the new window's view model. The close and
                    // select handlers detach them again.
                    selectLabelWindow = new SelectLabelWindow(VideoSecoundCategoryOptions);
                    var selectLabelViewModel = (SelectLabelViewModel)selectLabelWindow.ViewModel;
                    selectLabelViewModel.OnSelectVideoCategory += OnSelectVideoCategory;
                    selectLabelViewModel.OnCloseSelectWindow += OnCloseSelectWindow;
                    // ShowDialog blocks until the label window closes, so any handler it raises
                    // runs before this method continues.
                    selectLabelWindow.ShowDialog();
                }
                else
                {
                    // Without the picker, the summary lists every checked top-level name, for
                    // example "A;B", and select-all is recomputed without toggling the options.
                    SelectedVideoCategories = string.Join(";", selectedObj);
                    _selectAllVideoCategories = VideoCategoryOptions.All(o => o.IsSelected == true);
                    OnPropertyChanged(() => SelectAllVideoCategories);
                }

            }
        }

        /// <summary>
        /// Runs when the label window closes without a choice still pending. It rebuilds the
        /// summary from the checked top-level names, detaches both handlers, and drops the fetched
        /// second-level list.
        /// </summary>
        private void OnCloseSelectWindow()
        {
            // OnSelectVideoCategory nulls this field. If this method runs after a choice, it
            // returns here, and VideoSecoundCategoryOptions keeps the chosen entry for
            // SubmitAsync.
            if (CurrentSelectVideoCategoryViewModel == null)
            {
                return;
            }
            var collection = VideoCategoryOptions.Where(o => o.IsSelected).Select(o => o.Description);
            SelectedVideoCategories = string.Join(";", collection);
            _selectAllVideoCategories = VideoCategoryOptions.All(o => o.IsSelected == true);

            OnPropertyChanged(() => SelectAllVideoCategories);
            var selectLabelViewModel = (SelectLabelViewModel)selectLabelWindow.ViewModel;
            selectLabelViewModel.OnSelectVideoCategory -= OnSelectVideoCategory;
            selectLabelViewModel.OnCloseSelectWindow -= OnCloseSelectWindow;
            CurrentSelectVideoCategoryViewModel = null;
            VideoSecoundCategoryOptions = null;
        }
        /// <summary>
        /// Applies a second-level choice. The opening category becomes the only checked top-level
        /// category, the summary shows the chosen label, the matching second-level model is marked
        /// selected, and the window is closed.
        /// </summary>
        private void OnSelectVideoCategory(object sender, VideoCategoryViewModel e)
        {
            foreach (var item in VideoCategoryOptions)
            {
                if (item.Id == CurrentSelectVideoCategoryViewModel.Id)
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }
            SelectedVideoCategories = e.Description;
            _selectAllVideoCategories = VideoCategoryOptions.All(o => o.IsSelected == true);
            OnPropertyChanged(() => SelectAllVideoCategories);

            // The chosen label is matched by id. If it is not in the fetched list, nothing is
            // marked, yet the summary still shows its description.
            var secondCategoryModel = VideoSecoundCategoryOptions.FirstOrDefault(f => f.Id == e.Id);
            if (secondCategoryModel != null)
            {
                secondCategoryModel.IsSelected = true;
            }

            ((SelectLabelViewModel)selectLabelWindow.ViewModel).OnSelectVideoCategory -= OnSelectVideoCategory;
            CurrentSelectVideoCategoryViewModel = null;

            selectLabelWindow.Close();

        }
        #endregion
        #region IDispose

        /// <summary>
        /// Detaches the selection handler from every category option before the base class
        /// disposes.
        /// </summary>
        public override void Dispose()
        {
            foreach (var videoCategoryViewModel in VideoCategoryOptions)
            {
                videoCategoryViewModel.SelectedChanged -= OnVideoCategorySelectedChanged;
            }
            base.Dispose();
        }
        #endregion
    }
}
