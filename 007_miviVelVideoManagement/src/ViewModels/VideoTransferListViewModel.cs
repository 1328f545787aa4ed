/*
 * Keeps the transfer list, with one row per upload, driven by three events of the video info
 * manager. A create event adds a row once per UploadId, and progress events update that row's
 * percentage text. A finish event submits the video to the server and turns the row into a
 * finished one. The row button has two uses, chosen by its text: after finishing it exports a QR
 * code for the new video id, and before that it cancels the transfer once the user confirms. Row
 * changes are made through the main dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using miviVel.Video.Management.Models;
using miviVel.Video.Management.Managers;
using System.Linq;
using System.Windows;
using miviVel.Video.Management.Helpers;
using miviVel.Video.Management.Views;
using System.Security.Policy;

namespace miviVel.Video.Management.ViewModels
{
    public class VideoTransferListViewModel: ModalPageViewModel
    {
        /// <summary>
        /// Source of the create, progress and finish events. The handlers are attached in the
        /// constructor and detached in Dispose.
        /// </summary>
        private readonly IVideoInfoManager _videoUploadManager;

        public ObservableCollection<VideoUploadInfoViewModel> VideoUploadInfoes { get; private set; }

        public ButtonCommand CancelCommand { get; }

        public VideoTransferListViewModel() : base() 
        {
            _videoUploadManager = AppManager.Instance.GetManager<IVideoInfoManager>();
            _videoUploadManager.UploadFinished += OnUploadFinished;
            _videoUploadManager.ProcessChanged += OnProcessChanged;
            _videoUploadManager.CreateUploadInfoChanged += _videoUploadManager_CreateUploadInfoChanged; ;
            VideoUploadInfoes = new ObservableCollection<VideoUploadInfoViewModel>();

            IUIManager _uiManager = AppManager.Instance.GetManager<IUIManager>();  
            var _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            // Same QR prefix as the main page: the host part of ServerUrl, with the video id
            // appended at export time.
            var htmlUrl = $"http://{_miviVelClientManager.ServerUrl.Split(':')[0]}/video.html?c=";
            CancelCommand = new ButtonCommand((o =>
            {
                if (o is VideoUploadInfoViewModel info)
                {
                    // The button's role is decided by comparing its text with the translated label
                    // that OnUploadFinished sets on finished rows.
                    if (info.ButtonText == TranslateHelper.Translate("ExportQRCode"))
                    {
                        using (System.Windows.Forms.SaveFileDialog fileDialog =
                                             new System.Windows.Forms.SaveFileDialog { })
                        {
                            fileDialog.Filter = "图像文件(*.png)|*.png|图像文件(*.jpg)|*.jpg|图像文件(*.bmp)|*.bmp";
                            fileDialog.FileName = info.Description;
                            if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                            var content = htmlUrl + info.Id;
                            QRCodeHelper.CreateQR(10, content, QRCodeHelper.GetLogoBitmap(), fileDialog.FileName);
                            _uiManager.ShowHintMessage("ExportSuccess");
                        }
                        
                    }
                    else {
                        var reuslt = AppManager.Instance.GetManager<IUIManager>().ShowMessageBox(TranslateHelper.Translate("PromptMessage"), TranslateHelper.Translate("ConfirmCancel"), MessageBoxButtonEnum.OkCancel);

                        if (reuslt == Managers.MessageBoxResult.Ok)
                        {
                            // The row is removed, then the transfer is stopped by its file path.
                            VideoUploadInfoes.Remove(info);
                            AppManager.Instance.GetManager<IVideoInfoManager>().StopTrans(info.Path);
                        }
                    }
                }
            }), "");
        }

        private void _videoUploadManager_CreateUploadInfoChanged(object sender, UploadRecorderArgs e)
        {
            // Repeated create events for the same UploadId are ignored, so each upload keeps a
            // single row.
            var info = VideoUploadInfoes.FirstOrDefault(x => x.UploadId==e.UploadId);
            if (info == null)
            {
                AppManager.Instance.MainDispatcher.Invoke(() =>
                {
                    // The initial progress is shown as a percentage, for example 35 becomes "35%".
                    VideoUploadInfoes.Add(new VideoUploadInfoViewModel(e.UploadId) { Path = e.FilePath, Description = e.Title, Process = $"{e.Process}%" });
                });
            }
        }

        /// <summary>
        /// Runs when a file transfer finishes. It reads the saved upload model from the temp file,
        /// uploads the poster, then registers the video with the server. The row is updated, or a
        /// finished row is inserted at the top if none exists. Any failure is logged and shown in a
        /// message box, and the row keeps its last progress text.
        /// </summary>
        private async void OnUploadFinished(object sender, UploadRecorderArgs e)
        {
            try
            {
                // The temp file holds the upload model as JSON.
                var json = File.ReadAllText(e.TmpFile);
                var uploadInfo = json.JsonToObj<UploadVideoModel>();
                // transInfo is the same object as uploadInfo, so the poster assigned here is what
                // uploadInfo.Poster passes to UploadVideo.
                var transInfo = uploadInfo;
                transInfo.Poster = await _videoUploadManager.UploadFileToStorageServer(uploadInfo.PosterBytes);
                var _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
                // The model's Id is used when present, otherwise the event's VId. Only selected
                // category ids are sent, and the second-level list is null when the model has
                // none.
                var id = await _miviVelClientManager.UploadVideo(uploadInfo.Id ?? e.VId,uploadInfo.Title,
                    uploadInfo.Poster, Convert.ToInt32(uploadInfo.Duration), uploadInfo.Description,
                    e.Url, uploadInfo.Importance,
                    uploadInfo.Permissions, uploadInfo.CreateTime,
                    DateTime.Now, uploadInfo.VideoLinkItems,
                    uploadInfo.VideoCategorys.Where(x=>x.IsSelected).Select(x=>x.Id).ToList(), uploadInfo.CurrencyType
                    ,uploadInfo.Price,uploadInfo.CreatorId, uploadInfo.VideoSecoundCategorys?.Where(x=>x.IsSelected).Select(x=>x.Id).ToList());
                // Normally finds the row added by the create event. Without one, a finished row is
                // inserted at the top instead.
                var item = VideoUploadInfoes.FirstOrDefault(x => x.UploadId == e.UploadId);
                if (item != null)
                {
                    AppManager.Instance.MainDispatcher.Invoke(() =>
                    {
                        item.ButtonText = TranslateHelper.Translate("ExportQRCode");
                        item.Description = e.Title;
                        // The returned id is stored so the row's button can later export its QR
                        // code.
                        item.Id = id;
                        item.Process = TranslateHelper.Translate("SubmitCompleted");
                    });
                }
                else
                {
                    AppManager.Instance.MainDispatcher.Invoke(() =>
                    {
                        VideoUploadInfoes.Insert(0, new VideoUploadInfoViewModel { Description = e.Title, Path = e.FilePath, ButtonText = TranslateHelper.Translate("ExportQRCode"), Id = id, Process = TranslateHelper.Translate("SubmitCompleted") });
                    });
                }

                Logger.WriteLineInfo("uploadVideoModel-Duration:" + uploadInfo.Duration.ToString());

            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnUploadFinished error:{ex}");
                AppManager.Instance.MainDispatcher.Invoke(() =>
                {
                    AppManager.Instance.GetManager<IUIManager>().ShowMessageBox(TranslateHelper.Translate("PromptMessage"), TranslateHelper.Translate("SubmissionFailed"));
                });
            }
        }

        private void OnProcessChanged(object sender, UploadRecorderArgs e)
        {
            // Progress for an upload that has no row is ignored.
            var item = VideoUploadInfoes.FirstOrDefault(x => x.UploadId == e.UploadId);
            if (item != null)
            {
                AppManager.Instance.MainDispatcher.Invoke(() =>
                {
                    item.Process = $"{e.Process}%";
                });
            }
        }

        /// <summary>
        /// Detaches all three manager handlers before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            _videoUploadManager.UploadFinished -= OnUploadFinished;
            _videoUploadManager.ProcessChanged -= OnProcessChanged;
            _videoUploadManager.CreateUploadInfoChanged -= _videoUploadManager_CreateUploadInfoChanged;
            base.Dispose();
        }
    }
}
