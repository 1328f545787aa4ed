/*
 * Wraps one consultation record video for display. The id, record id and image bytes are read from
 * the wrapped video on each access, so a null video makes those getters throw. Index is a plain
 * display number with no change notice, while IsUploading raises a change notice so the view can
 * show upload progress.
 */
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels
{
    public class ConsultationRecordVideoViewModel : ViewModel
    {
        private ConsultationRecordVideo _video;

        private bool _isUploading;

        public ConsultationRecordVideo RecordVideo
        {
            get
            {
                return _video;
            }
        }

        public string ConsultationRecordId
        {
            get
            {
                return _video.ConsultationRecordId;
            }
        }

        public string Id
        {
            get
            {
                return _video.Id;
            }
        }

        public byte[] ImageBytes
        {
            get
            {
                return _video.ImageBytes;
            }
        }

        /// <summary>
        /// Set by the owning list when the item is added. Changing it later does not update bound
        /// views, because it raises no change notice.
        /// </summary>
        public int Index { get; set; }

        public bool IsUploading
        {
            get { return _isUploading; }
            set
            {
                // Setting the same value again is ignored, so repeated upload events for an
                // unchanged state raise no notice.
                if(_isUploading != value)
                {
                    _isUploading = value;
                    OnPropertyChanged(() => IsUploading);
                }
            }
        }


        public ConsultationRecordVideoViewModel(ConsultationRecordVideo video)
        {
            _video = video;
        }

    }
}
