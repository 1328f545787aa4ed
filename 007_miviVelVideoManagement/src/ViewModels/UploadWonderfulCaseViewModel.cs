/*
 * Drives a dialog that lets the signed-in user publish a case, either as a set of images or as one
 * video, along with a poster, category, sex, age, body part and conclusion. Construction starts
 * login in the background. Once login succeeds, server settings are loaded and the image or video
 * mode is chosen from tokens held by AppManager. The release command uploads the poster and images
 * through IVideoInfoManager. It then creates a case, or updates the one named by
 * AppManager.Instance._id when more than 16 start arguments were passed. Video releases finish in
 * UploadFinished handlers, and every successful release closes the dialog and ends the process.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.Models;
using miviVel.Video.Management.Utilities;
using miviVel.Video.Management.Views;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace miviVel.Video.Management.ViewModels
{
    /// <summary>
    /// UploadWonderfulCaseViewModel
    /// </summary>
    public class UploadWonderfulCaseViewModel : ModalPageViewModel
    {
        /// <summary>
        /// Resolved once from AppManager in the constructor and used for the server settings and
        /// for both creating and updating cases, including from the upload callbacks that run after
        /// the release command has returned.
        /// </summary>
        public readonly IvCloudClientManager _miviVelClientManager;
        public readonly IVideoInfoManager _videoInfoManager;
        private readonly IUIManager _uiManager;
        private readonly ILoginManager _loginManager;
        private string _wonderfulCaseName;
        /// <summary>
        /// Position of the selected category in CaseCategory, kept as a string and sent as the
        /// category argument; for example the third entry gives "2", and a value not in the list
        /// gives "-1".
        /// </summary>
        private string indexOfCategory;
        private bool _isUploadImage; // IsUploadImage
        private bool _isUploadVideo; //IsUploadVideo   
        /// <summary>
        /// Visibility name for the view: "Visible" in image mode and "Collapsed" in video mode,
        /// written only by the IsUploadImage setter.
        /// </summary>
        private string _ifCollapsed;
        private string _posterPath;
        private string _videoPath;
        /// <summary>
        /// Storage token of the poster, set at the start of every release and reused by the video
        /// upload callbacks that run later.
        /// </summary>
        private string _posterToken;
        TerminalFileType _terminalFileType = TerminalFileType.Image;
        private string _selectedCaseCategory;
        private string _selectedSex;
        private string _age;
        private string _bodyPart;
        private string _conclusion;
        private string _id;
        /// <summary>
        /// Starts as All and is overwritten only when the chosen sex maps to Female or Male, so an
        /// unmatched choice keeps whatever value was last set.
        /// </summary>
        GenderType genderType = GenderType.All;
        /// <summary>
        /// WonderfulCaseName
        /// </summary>
        public string WonderfulCaseName { get => _wonderfulCaseName;
            set 
            { 
                _wonderfulCaseName = value;
                OnPropertyChanged(() => WonderfulCaseName);
            }
        }

        /// <summary>
        /// Backing store for WonderfulDescription; writing this property directly skips change
        /// notification.
        /// </summary>
        public string _wonderfulDescription { get; set; }


        /// <summary>
        /// Poster
        /// </summary>
        public byte[] PosterBytes
        {
            get => _posterBytes; set
            {
                if (value == _posterBytes)
                {
                    return;
                }

                _posterBytes = value;
                OnPropertyChanged(() => PosterBytes);
            }
        }

        /// <summary>
        /// Use default cover
        /// </summary>
        public void OnUseDefaultCoverClick()
        {
            // Loads the bundled default poster from application resources, so PosterBytes holds
            // that image until the user replaces it.
            var defaultPoster = Application.GetResourceStream(new Uri(@"../Resources/Images/DefaultCoursePoster.png", UriKind.Relative))?.Stream;
            var posterBytes = new byte[defaultPoster.Length];
            defaultPoster.Read(posterBytes, 0, posterBytes.Length);
            defaultPoster.Seek(0, SeekOrigin.Begin);

            this.PosterBytes = posterBytes;
        }

        public bool IsUploadImage
        {
            get => _isUploadImage; set
            {
                // Keeps image and video mode opposite: true shows the image area and clears
                // IsUploadVideo, false hides it and sets IsUploadVideo. Setting IsUploadVideo on
                // its own does not change IsUploadImage.
                _isUploadImage = value;
                if (_isUploadImage == true)
                {
                    IfCollapsed = "Visible";
                    IsUploadVideo = false;
                }
                else
                {
                    IfCollapsed = "Collapsed";
                    IsUploadVideo = true;
                }
                OnPropertyChanged(() => IsUploadImage);
            }
        }
        public bool IsUploadVideo
        {
            get => _isUploadVideo; set
            {
                if (_isUploadVideo != value)
                {
                    _isUploadVideo = value;
                }
                // Change notification is raised even when the value did not change.
                OnPropertyChanged(() => IsUploadVideo);
            }
        }

        public string IfCollapsed
        {
            get => _ifCollapsed; set
            {
                _ifCollapsed = value;
                OnPropertyChanged(() => IfCollapsed);
            }
        }
        /// <summary>
        /// Upload Poster
        /// </summary>
        public string PosterPath
        {
            get => _posterPath; set
            {
                _posterPath = value;
                // Each non-blank path is read into bytes and appended as a new image; a blank path
                // is stored but adds nothing and raises no notification. Setting the same path
                // twice adds the image twice, since nothing checks for duplicates.
                if (!string.IsNullOrWhiteSpace(_posterPath))
                {
                    var posterBytes = GetSelectImageByte(_posterPath);
                    var wonderful = new WonderfulCaseImage() { ImageDatas = posterBytes };
                    // The image raises RemoveWonderfulImage from its own remove command, and this
                    // handler then takes it out of the collection.
                    wonderful.RemoveWonderfulImage += OnRemoveWonderfulImage;
                    WonderfulCaseImages.Add(wonderful);
                    OnPropertyChanged(() => PosterPath);
                }
            }
        }
        /// <summary>
        /// Upload Video
        /// </summary>
        public string VideoPath
        {
            get => _videoPath; set
            {
                _videoPath = value;
                OnPropertyChanged(() => VideoPath);
            }
        }

        /// <summary>
        /// Content
        /// </summary>
        public string WonderfulDescription
        {
            get => _wonderfulDescription;
            set
            {
                if (_wonderfulDescription != value)
                {
                    _wonderfulDescription = value;
                    OnPropertyChanged(() => WonderfulDescription);
                }
            }
        }
        /// <summary>
        /// return AppManager AccountName
        /// </summary>
        public string CurrentUserName => AppManager.Instance.AccountName ?? "UnKnow";
        /// <summary>
        /// WonderfulCaseImages
        /// </summary>
        public ObservableCollection<WonderfulCaseImage> WonderfulCaseImages { get; }
        /// <summary>
        /// ReleaseCaseCommand
        /// </summary>
        public ButtonCommand ReleaseCaseCommand { get; }

        /// <summary>
        /// CaseCategory
        /// </summary>
        public ObservableCollection<string> CaseCategory { get; set; }
        /// <summary>
        /// SelectedCaseCategory
        /// </summary>
        public string SelectedCaseCategory
        {
            get => _selectedCaseCategory; set
            {
                _selectedCaseCategory = value;
                // CaseCategory must already exist when this setter runs, which is why the
                // constructor builds the list before selecting an entry.
                indexOfCategory = CaseCategory.IndexOf(SelectedCaseCategory).ToString();
                OnPropertyChanged(() => SelectedCaseCategory);
            }
        }
        /// <summary>
        /// Conclusion
        /// </summary>
        public string Conclusion
        {
            get => _conclusion; set
            {
                _conclusion = value;
                OnPropertyChanged(() => Conclusion);
            }
        }

        /// <summary>
        /// Sex
        /// </summary>
        public string SelectedSex
        {
            get => _selectedSex; set
            {
                _selectedSex = value;
                OnPropertyChanged(() => SelectedSex);
            }
        }


        public string Age
        {
            get => _age; set
            {
                _age = value;
                OnPropertyChanged(() => Age);
            }
        }

        public string BodyPart
        {
            get => _bodyPart; set
            {
                _bodyPart = value;
                OnPropertyChanged(() => BodyPart);
            }
        }
        /// <summary>
        /// Sex
        /// </summary>
        public ObservableCollection<string> SexItems { get; set; }

        private byte[] _posterBytes = new byte[0];
        /// <summary>
        /// Recomputed on each release: Personal by default, or OverseasCooperation when AppManager
        /// reports an overseas case. The video callbacks read whatever value the release left here.
        /// </summary>
        private BestCasePermissions bestCasePermissions = BestCasePermissions.Personal;
        #region constructor
        public UploadWonderfulCaseViewModel()
        {
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _videoInfoManager = AppManager.Instance.GetManager<IVideoInfoManager>();
            this._uiManager = AppManager.Instance.GetManager<IUIManager>();
            this._loginManager = AppManager.Instance.GetManager<ILoginManager>();

            ReleaseCaseCommand = new ButtonCommand(OnReleaseCaseCommand);
            WonderfulCaseImages = new ObservableCollection<WonderfulCaseImage>();
           
            // ShowLoginPage is async void, so it returns at its first await and the rest of the
            // constructor runs while login is still pending; the upload mode and visibility are
            // set later through AfterOnLogin.
            ShowLoginPage(AppManager.Instance.Args);
            
            // The default poster is in place before the user can act, so a release without a
            // chosen poster uploads the default image.
            this.OnUseDefaultCoverClick();
            CaseCategory = new ObservableCollection<string>()
            {
                TranslateHelper.Translate("Obstetrics"),
                TranslateHelper.Translate("AbdomenAndRetroperitoneum"),
                TranslateHelper.Translate("HeadAndNeck"),
                TranslateHelper.Translate("BreastAndAxilla"),
                TranslateHelper.Translate("MusculoskeletalJointsAndTendons"),
                TranslateHelper.Translate("MusculoskeletalBoneMuscleNervesAndOtherSoftTissues"),
                TranslateHelper.Translate("UrinaryTractAndMaleReproductiveSystem"),
                TranslateHelper.Translate("GastrointestinalTract"),
                TranslateHelper.Translate("Pediatrics"),
                TranslateHelper.Translate("CardiovascularSystem"),
                TranslateHelper.Translate("Eyes"),
                TranslateHelper.Translate("Gynaecology"),
            };
            // Assigned only after CaseCategory exists because the setter looks up the index; the
            // first category gives indexOfCategory "0".
            SelectedCaseCategory = CaseCategory[0];

            SexItems = new ObservableCollection<string>()
            {
                TranslateHelper.Translate("Female"),
                TranslateHelper.Translate("Male"),
            };
            // Defaults to the first entry, which the release command maps to Female by its index
            // 0.
            SelectedSex = SexItems[0];
        }

        /// <summary>
        /// show Login Page
        /// </summary>
        private async void ShowLoginPage(string[] startArgs = null)
        {
            try
            {
                ILoginPageViewModel loginPageViewModel = new LoginPageViewModel(startArgs);
                // With no start arguments, the login page is shown and awaited; otherwise login
                // runs from the command-line arguments without showing the page.
                if (startArgs == null||!startArgs.Any())
                {
                     await _uiManager.ShowPageAsync<ILoginPageViewModel>(loginPageViewModel,false,true);
                }
                else
                {
                    await (loginPageViewModel as LoginPageViewModel).AutoLoginWithCommadArgs();
                }

                // Runs after either kind of login; AfterOnLogin decides from the login state
                // whether to continue or shut down.
                await AfterOnLogin();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed because an async void method has no caller to
                // receive them; if login throws, AfterOnLogin is skipped.
                Logger.WriteLineError(string.Format("ShowLoginPage ex: {0}", ex));
            }

        }
        /// <summary>
        /// 文件二进制
        /// </summary>
        /// <param name="posterPath"></param>
        /// <returns></returns>
        public  byte[] GetSelectImageByte(string posterPath)
        {
            try
            {
                // Reads the whole file into a new array; any failure, such as a missing or locked
                // file, returns an empty array instead of throwing.
                FileInfo targetfile = new FileInfo(posterPath);
                FileStream ff = targetfile.OpenRead();
                var postImage = new byte[ff.Length + 1];
                ff.Read(postImage, 0, Convert.ToInt32(ff.Length));
                ff.Close();
                return postImage;
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }
        /// <summary>
        /// After On Login
        /// </summary>
        private async Task AfterOnLogin()
        {
            try
            {
                // Only a successful login continues to load settings and show the dialog;
                // otherwise the whole application shuts down.
                if (_loginManager.Logined)
                {
                    Logger.WriteLineInfo(string.Format("Begin MainPageViewModel OnLogin "));
                    await LoadLocalDataBeforeShowMainPage();
                    // IsVisible is assigned on the main dispatcher's thread, whatever thread
                    // resumed this method after the await.
                    AppManager.Instance.MainDispatcher.Invoke(() =>
                    {
                        IsVisible = true;
                    });
                    var s = _miviVelClientManager.IsConnected;
                    Logger.WriteLineInfo(string.Format("End MainPageViewModel OnLogin "));
                }
                else
                {
                    Logger.WriteLineInfo("miviVel.Video.Management Login failed!");
                    System.Windows.Application.Current.Shutdown();
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLineInfo(string.Format("MainPage OnLogin ex: {0} ", ex));
            }
        }
        /// <summary>
        /// LoadLocalData BeforeShowMainPage
        /// </summary>
        public async Task LoadLocalDataBeforeShowMainPage()
        {
            // Server settings are used when they name a storage provider. Otherwise a fallback is
            // built from the AppKey and AppSecret app settings, with placeholder text when those
            // keys are missing.
            var tempVideoSettingInfo = await _miviVelClientManager.GetVideoSettingInfoFromServerAsync();
            if (tempVideoSettingInfo != null && !string.IsNullOrEmpty(tempVideoSettingInfo.StorageProvider))
            {
                Config.VideoSettingInfo = tempVideoSettingInfo;
            }
            else
            {
                var appKey = System.Configuration.ConfigurationManager.AppSettings["AppKey"] ?? "YOUR_APP_KEY";
                var appSecret = System.Configuration.ConfigurationManager.AppSettings["AppSecret"] ?? "YOUR_APP_SECRET";
                tempVideoSettingInfo = new VideoSettingInfo("Netease", "https://mivivel.163.com", appKey, appSecret);
            }
            // Config holds the settings before the video manager is initialised and asked for its
            // upload list.
            Config.VideoSettingInfo = tempVideoSettingInfo;
            AppManager.Instance.GetManager<IVideoInfoManager>().Initialize();
            AppManager.Instance.GetManager<IVideoInfoManager>().GetUploadList();
            // Picks the mode from tokens held by AppManager: no tokens at all, or a non-empty
            // image token list, selects image mode, and anything else selects video. For example,
            // an empty image list with a null video token gives video mode.
            if (AppManager.Instance._imageTokens == null && AppManager.Instance._videoToken == null)
            {
                IsUploadImage = true;
            }
            else if (AppManager.Instance._imageTokens != null && AppManager.Instance._imageTokens.Count > 0)
            {
                IsUploadImage = true;
            }
            else
            {
               IsUploadImage = false;
            }
        }
        /// <summary>
        /// On Remove Wonderful Image
        /// </summary>
        /// <param name="obj"></param>
        public void OnRemoveWonderfulImage(WonderfulCaseImage obj)
        {
            // The handler is detached before removal, so the removed image keeps no reference to
            // this view model.
            obj.RemoveWonderfulImage -= OnRemoveWonderfulImage;
            WonderfulCaseImages.Remove(obj);
        }
        /// <summary>
        /// On Release Case
        /// </summary>
        /// <param name="obj"></param>
        private async void OnReleaseCaseCommand(Object obj)
        {
            try
            {
                // Maps by position in SexItems, so it works with translated text: 0 gives Female,
                // 1 gives Male, and -1 leaves genderType as it was.
                var selectedIndex = SexItems.IndexOf(SelectedSex);
                if (selectedIndex == 0)
                {
                    genderType = GenderType.Female;
                }
                else if (selectedIndex == 1)
                {
                    genderType = GenderType.Male;
                }
                // The poster is uploaded before any validation, so _posterToken is ready for both
                // the image path and the later video callbacks.
                this._posterToken = await _videoInfoManager.UploadFileToStorageServer(PosterBytes);

                // Checks run in this order: name, images (image mode only), age, body part and
                // category. The first failure shows its hint key and returns before IsBusy is set.
                if (string.IsNullOrEmpty(WonderfulCaseName))
                {
                    this._uiManager.ShowHintMessage("TitleNullValidation");
                    return;
                }
                if (IsUploadImage && WonderfulCaseImages.Count <= 0)
                {
                    this._uiManager.ShowHintMessage("SelectImageValidation");
                    return;
                }
                if (string.IsNullOrEmpty(Age))
                {
                    this._uiManager.ShowHintMessage("AgeNullValidation");
                    return;
                }
                if (string.IsNullOrEmpty(BodyPart))
                {
                    this._uiManager.ShowHintMessage("BodyPartNullValidation");
                    return;
                }
                if (string.IsNullOrEmpty(SelectedCaseCategory))
                {
                    this._uiManager.ShowHintMessage("CategoryNullValidation");
                    return;
                }
                // Busy from here on. The image path clears it when the result arrives; in video
                // mode it stays set while the upload runs, and the finish handler clears it.
                IsBusy = true;
                bestCasePermissions = BestCasePermissions.Personal;
                if (AppManager.Instance.IsOverseasWonderfulCase)
                {
                    bestCasePermissions = BestCasePermissions.OverseasCooperation;
                }
                if (this.IsUploadImage)
                {
                    _terminalFileType = TerminalFileType.Image;
                    var ImageTokens = new List<string>();
                    if (WonderfulCaseImages.Count() > 0)
                    {
                        // Images upload one at a time in collection order, so the token order
                        // matches the order shown in the list.
                        foreach (var image in this.WonderfulCaseImages)
                        {
                            var imageToken = await _videoInfoManager.UploadFileToStorageServer(image.ImageDatas);
                            ImageTokens.Add(imageToken);
                        }
                    }
                    var result = false;
                    // More than 16 start arguments selects updating the existing case identified
                    // by AppManager.Instance._id; otherwise a new case is created. The video
                    // branch below uses the same test.
                    if (AppManager.Instance.Args.Length > 16)
                    {
                        result = await this._miviVelClientManager.UpdateWonderfulCase(WonderfulCaseName, CurrentUserName, _posterToken, ImageTokens, string.Empty, _terminalFileType, bestCasePermissions, WonderfulDescription, indexOfCategory, Age, genderType, BodyPart, Conclusion, AppManager.Instance._id);
                    }
                    else
                    {
                        result = await this._miviVelClientManager.CreateWonderfulCase(WonderfulCaseName, CurrentUserName, _posterToken, ImageTokens, string.Empty, _terminalFileType, bestCasePermissions, WonderfulDescription, indexOfCategory, Age, genderType, BodyPart, Conclusion);
                    }
                    // On success the hint is shown and OnClosedRequest ends the process; on
                    // failure the dialog stays open for another attempt.
                    if (result)
                    {
                        IsBusy = false; _uiManager.ShowHintMessage("SubmitCompleted");
                        OnClosedRequest();
                    }
                    else
                    {
                        IsBusy = false;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(VideoPath))
                    {
                        if (AppManager.Instance.Args.Length > 16)
                        {
                            // A path without "http" is treated as a local file to upload;
                            // otherwise the path itself is passed to the update as the video
                            // token.
                            if (VideoPath.IndexOf("http") < 0)
                            {
                                // Local videos longer than 10 seconds are rejected before anything
                                // is uploaded.
                                if (_videoInfoManager.GetMediaTimeLenSecond(VideoPath) > 10)
                                {
                                    IsBusy = false;
                                    _uiManager.ShowHintMessage("VideoLengthVerification");
                                    return;
                                }
                                var uploadId = Guid.NewGuid().ToString();
                                // The upload is started and the handler attached; the case is
                                // written in UpdateVideo when UploadFinished is raised, so this
                                // method returns with IsBusy still set.
                                _videoInfoManager.Upload(uploadId, "title", VideoPath, "");
                                _videoInfoManager.UploadFinished += UpdateVideo;

                            }
                            else
                            {
                                UpdateVideo(VideoPath);
                            }
                        }
                        else
                        {
                            if (_videoInfoManager.GetMediaTimeLenSecond(VideoPath) > 10)
                            {
                                IsBusy = false;
                                _uiManager.ShowHintMessage("VideoLengthVerification");
                                return;
                            }
                            var uploadId = Guid.NewGuid().ToString();
                            _videoInfoManager.Upload(uploadId, "title", VideoPath, "");
                            // OnUploadFinished creates the case from the uploaded file's URL and
                            // detaches itself.
                            _videoInfoManager.UploadFinished += OnUploadFinished;
                        }
                    }
                    else
                    {
                        IsBusy = false;
                        _uiManager.ShowHintMessage("SelectTheCourseVideo");
                        return;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Logger.WriteLineError(string.Format("Error happened while upload cases {0}", ex));
                // Any failure ends with OnClosedRequest, which kills the process, so an error
                // closes the application instead of returning to the form.
                OnClosedRequest();
            }
        }

        protected override void OnClosedRequest()
        {
            IsBusy = false;
            base.OnClosedRequest();
            // Kills the current process after the base close, so no code after a call to
            // OnClosedRequest runs.
            Process.GetCurrentProcess().Kill();
        }
        private async void OnUploadFinished(object sender, UploadRecorderArgs e)
        {
            // Compares the chosen text with the enum names "Female" and "Male". When the
            // translated SexItems text differs from those names, neither branch matches and
            // genderType keeps the value set by the release command.
            if (SelectedSex == GenderType.Female.ToString())
            {
                genderType = GenderType.Female;
            }
            else if (SelectedSex == GenderType.Male.ToString())
            {
                genderType = GenderType.Male;
            }
            // Detached on the first call, so a later finished upload does not create a second
            // case.
            this._videoInfoManager.UploadFinished -= OnUploadFinished;
            _terminalFileType = TerminalFileType.Video;
            // Video case: an empty image list and the uploaded file's URL as the video, with the
            // other fields and _posterToken as the release command left them.
            var result = await this._miviVelClientManager.CreateWonderfulCase(WonderfulCaseName, CurrentUserName, _posterToken, new List<string>(), e.Url, _terminalFileType, this.bestCasePermissions, WonderfulDescription, indexOfCategory, Age, genderType, BodyPart, Conclusion);
            if (result)
            {
                // IsBusy is assigned on the UI thread through the dispatcher, whichever thread
                // raised UploadFinished.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsBusy = false;
                });
                this._uiManager.ShowHintMessage("SubmitCompleted");
                OnClosedRequest();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsBusy = false;
                });
            }
        }
        private async void UpdateVideo(object sender, UploadRecorderArgs e)
        {
            if (SelectedSex == GenderType.Female.ToString())
            {
                genderType = GenderType.Female;
            }
            else if (SelectedSex == GenderType.Male.ToString())
            {
                genderType = GenderType.Male;
            }
            _terminalFileType = TerminalFileType.Video;
            // Works like OnUploadFinished but updates the case named by AppManager.Instance._id
            // instead of creating a new one.
            var result = await this._miviVelClientManager.UpdateWonderfulCase(WonderfulCaseName, CurrentUserName, _posterToken, new List<string>(), e.Url, _terminalFileType, this.bestCasePermissions, WonderfulDescription, indexOfCategory, Age, genderType, BodyPart, Conclusion, AppManager.Instance._id);
            if (result)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsBusy = false;
                });
                this._uiManager.ShowHintMessage("SubmitCompleted");
                OnClosedRequest();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsBusy = false;
                });
            }
        }

        /// <summary>
        /// Used when VideoPath already holds an http address: the address is sent as the video
        /// token and no upload takes place.
        /// </summary>
        private async void UpdateVideo(string videoToken)
        {
            if (SelectedSex == GenderType.Female.ToString())
            {
                genderType = GenderType.Female;
            }
            else if (SelectedSex == GenderType.Male.ToString())
            {
                genderType = GenderType.Male;
            }
            _terminalFileType = TerminalFileType.Video;
            var result = await this._miviVelClientManager.UpdateWonderfulCase(WonderfulCaseName, CurrentUserName, _posterToken, new List<string>(), videoToken, _terminalFileType, this.bestCasePermissions, WonderfulDescription, indexOfCategory, Age, genderType, BodyPart, Conclusion, AppManager.Instance._id);
            if (result)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsBusy = false;
                });
                this._uiManager.ShowHintMessage("SubmitCompleted");
                OnClosedRequest();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsBusy = false;
                });
            }
        }
        #endregion
    }
}
