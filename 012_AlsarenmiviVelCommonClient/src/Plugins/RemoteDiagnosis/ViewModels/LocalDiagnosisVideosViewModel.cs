/*
 * Keeps an observable list of video items in step with the remote diagnosis manager's video
 * collection events, and updates each item's upload flag from the manager's upload events. Items
 * are matched by Id, and list changes and upload flag updates are run through the main dispatcher.
 * Selecting an item sets IsSelectVideo and sets Url to the video's local file path, while clearing
 * the selection resets both. The constructor subscribes to both manager events and DoDispose
 * removes them, so the view model must be disposed to detach from the manager.
 */
using System;
using System.IO;
using System.Windows.Input;
using Alsaren.IUS.Common.Args;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Common.ViewModels;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Common.Client.Managers;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels
{
    public class LocalDiagnosisVideosViewModel : TabItemViewModel
    {
        private readonly IRemoteDiagnosisManager _remoteDiagnosisManager;

        private readonly IPlatformManager _platformManager;

        private int _currentIndex = 0;
        
        private ConsultationRecordVideoViewModel _selectVideo;

        private bool _isSelectVideo;

        public bool IsSelectVideo
        {
            get { return _isSelectVideo; }
            set
            {
                if(_isSelectVideo != value)
                {
                    _isSelectVideo = value;
                    OnPropertyChanged(() => this.IsSelectVideo);
                }
            }
        }
        
        public ObservableCollection<ConsultationRecordVideoViewModel> Videos { get; }

        public ConsultationRecordVideoViewModel SelectVideo
        {
            get { return _selectVideo; }
            set
            {
                // Assigning the current item again does nothing. Otherwise IsSelectVideo and Url
                // are updated before the Url and SelectVideo notices are raised, so bindings see a
                // consistent state.
                if(_selectVideo != value)
                {
                    _selectVideo = value;
                    if(value != null)
                    {
                        IsSelectVideo = true;
                        // Url is only assigned here; its change notice is raised below, next to
                        // the one for SelectVideo.
                        Url = GetVideoPath(_selectVideo.RecordVideo);
                    }
                    else
                    {
                        IsSelectVideo = false;
                        // A null selection clears the path so the view stops showing the previous
                        // video.
                        Url = null;
                    }
                    OnPropertyChanged(() => this.Url);
                    OnPropertyChanged(() => this.SelectVideo);
                }
            }
        }

        public string Url { get; set; }

        public ICommand DoubleClickImageCommand { get; }

        public LocalDiagnosisVideosViewModel()
            : base("Video")
        {
            Videos = new ObservableCollection<ConsultationRecordVideoViewModel>();
            DoubleClickImageCommand = new RelayCommand(OnExecuteDoubleClickImage);
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
            // The manager holds these handlers, which keeps this view model reachable until
            // DoDispose removes them.
            _remoteDiagnosisManager.ConsultationRecordVideosCollectionChanged += OnVideosChanged;
            _remoteDiagnosisManager.ConsulationDataUploadStateChanged += OnUploadStateChanged;
        }

        private void OnUploadStateChanged(object sender, ConsulationDataUploadEventArgs e)
        {
            // Upload events for data not in the list, such as images or other records, find no
            // match and are ignored.
            var existItem = Videos.FirstOrDefault(x => x.Id == e.DataId);
            if (existItem != null)
            {
                // The flag change, and so its notice, is raised on the main dispatcher's thread.
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    existItem.IsUploading = e.IsUploading;
                });
            }
        }

        public string GetVideoPath(ConsultationRecordVideo video)
        {
            // With AccountIdFolder "A", record id "R1" and video id "V7", this yields
            // A/ConsultationRecords/R1/Videos/V7.fvid.
            return Path.Combine(Path.Combine(_platformManager.AccountIdFolder, "ConsultationRecords"), video.ConsultationRecordId, "Videos", video.Id + ".fvid");
        }

        private async void OnExecuteDoubleClickImage(object o)
        {
            
        }

        private void OnVideosChanged(object sender, CollectionChangedArgs<ConsultationRecordVideo> args)
        {
            // Removals run before additions, so an id that is both removed and added in one event
            // ends up as a new item at the end of the list.
            if(args.RemovedItems != null)
            {
                foreach (var item in args.RemovedItems)
                {
                    var existItem = Videos.FirstOrDefault(x => x.Id == item.Id);
                    // Clearing the selection first also resets Url and IsSelectVideo for a video
                    // that is no longer listed.
                    if(existItem != null && existItem.Id == SelectVideo?.Id)
                    {
                        SelectVideo = null;
                    }
                    if (existItem != null)
                    {
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            Videos.Remove(existItem);
                        });
                    }
                }
            }

            if(args.AddedItems != null)
            {
                foreach (var item in args.AddedItems)
                {
                    // Ids already in the list are skipped, so a repeated add does not duplicate an
                    // item.
                    if(Videos.FirstOrDefault(x => x.Id == item.Id) == null)
                    {
                        var viewModel = new ConsultationRecordVideoViewModel(item);
                        // Index is 1-based and taken from the count at add time. With two items
                        // listed, the new one gets 3. Existing items are not renumbered after a
                        // removal.
                        viewModel.Index = Videos.Count + 1;
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            Videos.Add(viewModel);
                        });
                    }
                }
            }
        }

        protected override void DoDispose()
        {
            // Both handlers are detached before base disposal, so the manager stops calling into
            // this instance.
            _remoteDiagnosisManager.ConsulationDataUploadStateChanged -= OnUploadStateChanged;
            _remoteDiagnosisManager.ConsultationRecordVideosCollectionChanged -= OnVideosChanged;
            base.DoDispose();
        }
    }

}
