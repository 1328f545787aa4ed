/*
 * Represents one upload row: its identity, progress text, path and the state of its action button.
 * Each property raises change notification only when its value actually changes. UploadId is fixed
 * at construction, either as a new GUID or as the value passed in by the caller.
 */
using System;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;

namespace miviVel.Video.Management.ViewModels
{
    public class VideoUploadInfoViewModel : ViewModel
    {
        public string CreatorId { get; set; }

        /// <summary>
        /// Read-only after construction; the parameterless constructor fills it with a new GUID
        /// string.
        /// </summary>
        public string UploadId { get; }

        public string Id { get; set; }

        private string _process = string.Empty;
        public string Process
        {
            get => _process;
            set
            {
                if (_process != value)
                {
                    _process = value;
                    OnPropertyChanged(() => Process);
                }
            }
        }



        private string _path = string.Empty;
        public string Path
        {
            get => _path;
            set
            {
                if (_path != value)
                {
                    _path = value;
                    OnPropertyChanged(() => Path);
                }
            }
        }

        private string _buttonText = string.Empty;
        public string ButtonText
        {
            get => _buttonText;
            set
            {
                if (_buttonText != value)
                {
                    _buttonText = value;
                    OnPropertyChanged(() => ButtonText);
                }
            }
        }
        /// <summary>
        /// The button starts visible.
        /// </summary>
        private bool _buttonVisible = true;
        public bool ButtonVisible
        {
            get => _buttonVisible;
            set
            {
                if (_buttonVisible != value)
                {
                    _buttonVisible = value;
                    OnPropertyChanged(() => ButtonVisible);
                }
            }
        }
        public VideoUploadInfoViewModel()
        {
            // Written to the backing field, so no change notification fires during construction;
            // the button starts labelled with the translated "Cancel" text.
            _buttonText = TranslateHelper.Translate("Cancel");
            UploadId = Guid.NewGuid().ToString();
        }
        public VideoUploadInfoViewModel(string uploadId)
        {
            _buttonText = TranslateHelper.Translate("Cancel");
            UploadId = uploadId;
        }
    }
}
