/*
 * Presents one image or video attachment of a subject. The constructor copies id, token, image
 * bytes, first-image bytes and file path from SubjectImageInfo, and a null Data or FirstImageData
 * leaves the matching values null. For a video, the displayed ImageBytes are replaced by the
 * first-image bytes and PlayVideoCommand is created; for a plain image that command stays null.
 * The bytes and path notify on change, so SubjectViewModel can fill missing values after the
 * instance is bound.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage;
using Alsaren.miviVel.Common.Client.Plugins.FrontPage.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.ViewModels
{
    public class SubjectImageViewMode: ViewModel
    {
        private readonly IUIManager _uiManager;
        private string _imagePath;
        private byte[] _imageBytes;
        private byte[] _firstImageBytes;

        private string SubjectId { get; }

        public string Id { get; }


        public byte[] FirstImageBytes
        {
            get { return _firstImageBytes; }
            set
            {
                // Byte arrays compare by reference, so a new array with the same contents still
                // raises a notification.
                if (_firstImageBytes != value)
                {
                    _firstImageBytes = value;
                    OnPropertyChanged(() => FirstImageBytes);
                }
            }
        }

        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            set
            {
                if (_imageBytes != value)
                {
                    _imageBytes = value;
                    OnPropertyChanged(() => ImageBytes);
                }
            }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                if (_imagePath != value)
                {
                    _imagePath = value;
                    OnPropertyChanged(() => ImagePath);
                }
            }
        }

        public bool IsVideo{get;}
        public string Token { get; }

        public ButtonCommand PlayVideoCommand { get; set; }

        public SubjectImageViewMode(SubjectImageInfo info)
        {
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            Id = info.Id;
            SubjectId = info.SubjectId;
            ImageBytes = info.Data?.ImageDatas;
            FirstImageBytes = info.FirstImageData?.ImageDatas;
            ImagePath = info.Data?.Path;
            IsVideo = info.IsVideo;
            Token = info.Token;

            // Videos display their first image as the thumbnail, and only videos get a play
            // command.
            if (IsVideo)
            {
                ImageBytes = FirstImageBytes;
                PlayVideoCommand = new ButtonCommand(OnPladVideo);
            }


        }

        private async void OnPladVideo(object obj)
        {
            // The file is checked when the user clicks, so a video whose file is not on disk yet
            // shows a hint instead of opening the player.
            if (!File.Exists(ImagePath))
            {
                _uiManager.ShowHintMessage("VideoHasNotDownloadFinish");
            }
            else
            {
                var ExamVideoPlay = new ExamPlayVideoViewModel(ImagePath);
                await _uiManager.ShowPageAsync<IExamPlayVideoViewModel>(ExamVideoPlay, false, false, typeof(IAnswerContestPageViewModel), false);
            }
        }

    }
}
