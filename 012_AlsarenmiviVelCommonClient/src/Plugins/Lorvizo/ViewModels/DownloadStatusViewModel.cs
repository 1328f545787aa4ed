/*
 * Tracks exam-data downloads for a modal status page. Each ExamDataDownloadInfoChanged event is
 * filed into a three-level tree: a record per exam record id, a data entry per exam data id under
 * it, and file entries under that. Missing levels are created, and each new record goes to the
 * top. Changes to the bound collections and properties are applied on the main dispatcher, after
 * which the page's visibility and an overall status are recomputed. The subscription is taken in
 * the constructor and released in DoDispose.
 */
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Page;
using Alsaren.miviVel.Common.Client.Common.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    public class DownloadStatusViewModel : ModalPageViewModel, IDownloadStatusPageViewModel
    {
        readonly IExamDataManager _examDataManager;
        readonly IPlatformManager _platformManager;

        /// <summary>
        /// Overall progress mirrors the progress of the latest event rather than averaging all
        /// files. Changes of 0.01 or less are ignored.
        /// </summary>
        double _totalProgress;
        public double TotalProgress
        {
            get => _totalProgress;
            set
            {
                if (Math.Abs(_totalProgress - value) > 0.01)
                {
                    _totalProgress = value;
                    OnPropertyChanged(() => TotalProgress);
                }
            }
        }
        DownloadState _totalStatus;
        public DownloadState TotalStatus
        {
            get => _totalStatus;
            set
            {
                if (_totalStatus != value)
                {
                    _totalStatus = value;
                    OnPropertyChanged(() => TotalStatus);
                }
            }
        }

        public ObservableCollection<DownloadRecordInfoViewModel> RecordInfoes { get; }

        public DownloadStatusViewModel()
        {
            RecordInfoes = new ObservableCollection<DownloadRecordInfoViewModel>();

            _examDataManager = AppManager.Instance.GetManager<IExamDataManager>();
            _examDataManager.ExamDataDownloadInfoChanged += OnExamDataDownloadProgressChanged;

            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();

            // False here, since the list was just created; it turns true after the first event
            // adds a record.
            IsVisible = RecordInfoes.Any();
        }
        
        /// <summary>
        /// Lookups match first by ExamRecordId and then by the exam data Id, and only the first
        /// match at each level is used.
        /// </summary>
        void OnExamDataDownloadProgressChanged(object sender, ExamDataDownloadArgs args)
        {
            var exmrecordId = args.ExamData.ExamRecordId;
            var exmdataId = args.ExamData.Id;
            var index = args.ExamData.Index;
            var progress = args.Progress;
            var isCine = args.ExamData.IsMovie;
            var status = args.ExamData.DownloadState;

            var infoViewModel = RecordInfoes.FirstOrDefault(x => x.ExamRecordId == exmrecordId);
            if (infoViewModel != null)
            {
                var dataInfo = infoViewModel.DataInfoes.FirstOrDefault(x => x.ExamDataId == exmdataId);
                if (dataInfo != null)
                {
                    // An existing data entry updates only its first file, but a Downloaded event
                    // also marks every file under it as Downloaded.
                    var fileInfo = dataInfo.FileInfoes.FirstOrDefault();
                    if (fileInfo != null)
                    {
                        _platformManager.MainDispatcher.Invoke(() => {
                            if (status == DownloadState.Downloaded)
                            {
                                foreach (var file in dataInfo.FileInfoes)
                                {
                                    file.Status = status;
                                }
                            }
                            fileInfo.Progress = progress;
                            fileInfo.Status = status;
                            TotalProgress = progress;
                        });
                    }
                    else 
                    {
                        _platformManager.MainDispatcher.Invoke(() => {
                            // A data entry with no files gets a new file from this event instead
                            // of an update.
                            dataInfo.FileInfoes.Add(new DownloadFileInfoViewModel(progress, isCine, index) { Status = status });
                        });
                    }
                }
                else
                {
                    // The new entry is built before the dispatcher call; only adding it to the
                    // bound collection runs on the main dispatcher.
                    var newDataInfo = new DownloadDataInfoViewModel(exmdataId);
                    newDataInfo.FileInfoes.Add(new DownloadFileInfoViewModel(progress, isCine, index) { Status = status });

                     _platformManager.MainDispatcher.Invoke(() => {
                         infoViewModel.DataInfoes.Add(newDataInfo);
                     });
                }
            }
            else
            {
                // For an unknown record, the whole record, data and file chain is built and then
                // inserted at index 0, so the most recent record is listed first.
                var newData = new DownloadDataInfoViewModel(exmdataId);
                newData.FileInfoes.Add(new DownloadFileInfoViewModel(progress, isCine, index){ Status = status });

                var newInfo = new DownloadRecordInfoViewModel(exmrecordId, args.PatientName);
                newInfo.DataInfoes.Add(newData);

                _platformManager.MainDispatcher.Invoke(() => {
                    RecordInfoes.Insert(0, newInfo);
                });
            }
            // Runs after every event, whichever branch was taken.
            _platformManager.MainDispatcher.Invoke(() =>
            {
                IsVisible = RecordInfoes.Any();
                // Failed while any record has a failed file; otherwise the latest event's state
                // decides, so any non-Downloading event shows Downloaded.
                if (RecordInfoes.Any(x => x.DataInfoes.Any(y => y.FileInfoes.Any(z => z.Status == DownloadState.DownloadFailed))))
                {
                    TotalStatus = DownloadState.DownloadFailed;
                }
                else if(status == DownloadState.Downloading)
                {
                    TotalStatus = DownloadState.Downloading;
                }
                else
                {
                    TotalStatus = DownloadState.Downloaded;
                }
            });
        }

        protected override void DoDispose()
        {
            _examDataManager.ExamDataDownloadInfoChanged -= OnExamDataDownloadProgressChanged;

            base.DoDispose();
        }
    }

    /// <summary>
    /// Top level of the tree. ExamRecordId is the key the handler searches on, and PatientName
    /// comes from the event that created the record.
    /// </summary>
    public class DownloadRecordInfoViewModel : ViewModel
    {
        public string ExamRecordId { get; }
        public string PatientName { get; }
        public ObservableCollection<DownloadDataInfoViewModel> DataInfoes { get; }

        public DownloadRecordInfoViewModel(string examRecordId, string patientName)
        {
            ExamRecordId = examRecordId;
            PatientName = patientName;
            DataInfoes = new ObservableCollection<DownloadDataInfoViewModel>();
        }
    }

    /// <summary>
    /// Middle level, keyed by ExamDataId. It raises no property changes itself; only its FileInfoes
    /// collection notifies.
    /// </summary>
    public class DownloadDataInfoViewModel
    {
        public string ExamDataId { get; }
        public ObservableCollection<DownloadFileInfoViewModel> FileInfoes { get; }

        public DownloadDataInfoViewModel(string examDataId)
        {
            ExamDataId = examDataId;
            FileInfoes = new ObservableCollection<DownloadFileInfoViewModel>();
        }
    }

    public class DownloadFileInfoViewModel : ViewModel
    {
        double _progress;
        public double Progress
        {
            get => _progress;
            set
            {
                // Uses the same 0.01 threshold as the total. Starting from 0, a constructor value
                // such as 0.005 leaves Progress at 0.
                if (Math.Abs(_progress - value) > 0.01)
                {
                    _progress = value;
                    OnPropertyChanged(() => Progress);
                }
            }
        }
        public bool IsCine { get; }
        public int Index { get; }

        DownloadState _status;
        public DownloadState Status
        {
            get => _status;
            set 
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged(() => Status);
                }
            }
        }

        /// <summary>
        /// Status is set by the callers' object initializers after this constructor runs.
        /// </summary>
        public DownloadFileInfoViewModel(double progress, bool isCine, int index)
        {
            Progress = progress;
            IsCine = isCine;
            Index = index;
        }
    }
}
