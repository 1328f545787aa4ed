/*
 * Lets the user fill in a case for upload: a picture path, a cover image and an mp4 video chosen
 * through a Windows Forms file dialog, with the data held in UploadWonderfulCaseViewModel. When
 * the data context becomes that view model, a background task copies case fields from AppManager
 * into it and downloads the referenced pictures and poster by token into the Cache folder under
 * the application directory. The click handlers share ShowSelectFile, and the 6-picture and 1 MB
 * cover limits are checked here before the view model is updated.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.ViewModels;
using Size = System.Windows.Size;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using DrawingSize = System.Drawing.Size;
using Alsaren.miviVel.Common.Storage.Download;
using Alsaren.miviVel.Common.Storage.Upload;
using Thread = System.Threading.Thread;

namespace miviVel.Video.Management.Views
{
    public partial class UploadWonderfulCaseWindow
    {
        /// <summary>
        /// Set from the constructor so that other code, such as ModalWindow choosing an owner, can
        /// reach the current window; each new window replaces the previous one.
        /// </summary>
        public static UploadWonderfulCaseWindow Instance { get; set; }
        public readonly IUIManager _uiManager;

        public UploadWonderfulCaseWindow()
            : base(true)
        {
            // Instance is assigned before InitializeComponent, but only after the base constructor
            // has already run.
            Instance = this;

            InitializeComponent();

            _uiManager = AppManager.Instance.GetManager<IUIManager>();

            UploadWonderfulCaseViewModel viewModel = new UploadWonderfulCaseViewModel();
            ViewModel = viewModel;

            Icon = FindResource("AppIconBitmap") as ImageSource;
        }

        private byte[] readImageFromUrl(string token)
        {
            String imgDir = AppDomain.CurrentDomain.BaseDirectory + @"Cache";
            // The file for the token is fetched into the Cache folder under
            // AppDomain.CurrentDomain.BaseDirectory, and its bytes are returned.
            IDownloadWorker httpDownloadWorker = DownloadHelper.GetFile(token, imgDir, null, null, 10000);
            return httpDownloadWorker.GetBytes();
        }

        private void SelectImage_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is UploadWonderfulCaseViewModel viewModel)
            {
                // A count of exactly 6 pictures stops the selection with the UploadingPicturesTips
                // hint; otherwise the chosen file goes to PosterPath, and the dialog opens in the
                // previous PosterPath.
                if(viewModel.WonderfulCaseImages.Count == 6)
                {
                    _uiManager.ShowHintMessage("UploadingPicturesTips");
                    return;
                }
                string type = TranslateHelper.Translate("ImageFile");
                viewModel.PosterPath = ShowSelectFile(" " + type + "|*.jpg;*.png;*.gif;*.bmp; ", viewModel.PosterPath);
            }
        }

        private void SelectVideo_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is UploadWonderfulCaseViewModel viewModel)
            {
                // The previous path is kept so that cancelling the dialog, which yields an empty
                // FileName, leaves the current video unchanged.
                string CurrentFilePath = viewModel.VideoPath;
                string initialDirectory = "";
                string type = TranslateHelper.Translate("VideoFile");
                viewModel.VideoPath = ShowSelectFile(" "+ type + "(*.mp4)|*.mp4; ", initialDirectory);
                if (viewModel.VideoPath == null || viewModel.VideoPath == "")
                {
                    viewModel.VideoPath = CurrentFilePath;
                }
            }
        }

        private string ShowSelectFile(string filter, string initialDirectory)
        {
            try
            {
                // RestoreDirectory puts the process working directory back after the dialog; an
                // exception while showing it yields an empty string, the same result as
                // cancelling.
                System.Windows.Forms.OpenFileDialog fbd = new System.Windows.Forms.OpenFileDialog();
                fbd.InitialDirectory = initialDirectory;
                fbd.RestoreDirectory = true;
                fbd.Filter = filter ?? string.Empty;
                fbd.ShowDialog();
                return fbd.FileName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private void SelectCover_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is UploadWonderfulCaseViewModel viewModel)
            {
                string type = TranslateHelper.Translate("ImageFile");
                byte[] imageBytes = viewModel.GetSelectImageByte(ShowSelectFile(" " + type + "|*.jpg;*.png;*.gif;*.bmp; ", viewModel.PosterPath));
                // Covers are limited to 1024 * 1024 = 1,048,576 bytes: a 500,000-byte file is
                // stored in PosterBytes, a 2,000,000-byte file shows LimitCoverImageSize and falls
                // back to the default cover, and an empty result also falls back.
                if (imageBytes.Length > 0 && imageBytes.Length <= 1024 * 1024)
                {
                    viewModel.PosterBytes = imageBytes;
                }
                else if (imageBytes.Length > 1024 * 1024)
                {
                    _uiManager.ShowHintMessage("LimitCoverImageSize");
                    viewModel.OnUseDefaultCoverClick();
                }
                else
                {
                    viewModel.OnUseDefaultCoverClick();
                }
            }
        }

        private void ModalWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            object dataContext = DataContext;

            // The fill runs on a thread-pool task so that the downloads do not hold up the UI
            // thread.
            if (dataContext is UploadWonderfulCaseViewModel)
            {
                UploadWonderfulCaseViewModel WonderfulCaseViewModel = (UploadWonderfulCaseViewModel)dataContext;
                Task.Run(() => {
                    // Any exception ends the fill at the point where it happened and is discarded;
                    // the finally block still logs the end time.
                    try
                    {
                        // Prefill only happens when AppManager.Instance.Args has more than 16
                        // entries; otherwise the view model keeps its own values.
                        if (Managers.AppManager.Instance.Args.Length > 16)
                        {
                            Logger.WriteLineInfo("UploadWonderfulCaseWindow  start Date.Now:"+DateTime.Now.ToString("yyyyMMdd HHmmss fff"));                            
                            WonderfulCaseViewModel.WonderfulCaseName = AppManager.Instance._title;
                            WonderfulCaseViewModel.SelectedSex = AppManager.Instance._sex;
                            WonderfulCaseViewModel.Age = AppManager.Instance._age;
                            WonderfulCaseViewModel.BodyPart = AppManager.Instance._bodyPart;
                            WonderfulCaseViewModel.WonderfulDescription = AppManager.Instance._description;
                            WonderfulCaseViewModel.Conclusion = AppManager.Instance._conclusion;
                            // _category is parsed as an index into CaseCategory, so "2" selects
                            // the third entry; an empty or null value selects the first.
                            if (!string.IsNullOrEmpty(AppManager.Instance._category))
                            {
                                WonderfulCaseViewModel.SelectedCaseCategory = WonderfulCaseViewModel.CaseCategory[int.Parse(AppManager.Instance._category)];
                            }
                            else
                            {
                                WonderfulCaseViewModel.SelectedCaseCategory = WonderfulCaseViewModel.CaseCategory[0];
                            }

                            if (AppManager.Instance._imageTokens != null)
                            {
                                foreach (string tokenUrl in AppManager.Instance._imageTokens)
                                {
                                    // Each picture is downloaded on this background thread and
                                    // added on the UI thread, because WonderfulCaseImages is
                                    // bound to the view.
                                    byte[] imageDatas = readImageFromUrl(tokenUrl);
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                                        WonderfulCaseImage wonderfulCaseImage = new WonderfulCaseImage
                                        {
                                            ImageDatas = imageDatas
                                        };
                                        // Each picture's remove event is wired to the view model
                                        // so the picture can be taken out of the list later.
                                        wonderfulCaseImage.RemoveWonderfulImage += WonderfulCaseViewModel.OnRemoveWonderfulImage;
                                        WonderfulCaseViewModel.WonderfulCaseImages.Add(wonderfulCaseImage);
                                    }));
                                }
                            }
                            // The video token is stored as the video path, not downloaded.
                            WonderfulCaseViewModel.VideoPath = AppManager.Instance._videoToken;
                            // The poster is downloaded on this background thread, like the
                            // pictures above.
                            WonderfulCaseViewModel.PosterBytes = readImageFromUrl(AppManager.Instance._posterToken);
                        }
                    }
                    catch (Exception) { }
                    finally  {Logger.WriteLineInfo("UploadWonderfulCaseWindow end  Date.Now:" + DateTime.Now.ToString("yyyyMMdd HHmmss fff")); }
                });
            }
        }
    }
}
