/*
 * Backs the remote diagnosis page by keeping a list of consultation records in step with the
 * remote diagnosis manager and by turning page actions into manager calls. The manager's events
 * drive the list. Outside a refresh, added records are inserted in the order set by
 * ConsultationRecordCompare, removed ones are disposed and dropped, and updated ones are moved to
 * their new place. A refresh sets _isRefresh, fills a fresh CacheExamRecords from the same events,
 * and swaps it into ExamRecords when done. OnClickMenuItem is the entry point: it sets role flags,
 * applies button visibility, shows the page and starts a refresh. The selected record is mirrored
 * into the manager, and the event subscriptions made in the constructor are removed in DoDispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alsaren.IUS.Common.Args;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Common.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.Interfaces;
using Alsaren.miviVel.Common.Client.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using System.ComponentModel.Design;
using System.Collections.ObjectModel;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels
{
    /// <summary>
    ///     RemoteDiagnosis's logic comment.
    /// </summary>
    public class RemoteDiagnosisPageViewModel : MainMenuItemViewModel, IRemoteDiagnosisPageViewModel
    {
        #region constructors
        /// <summary>
        /// Resolves every manager from the AppManager singleton, subscribes to the manager's
        /// events, and builds the commands, filter and detail view model. It then caches the page
        /// and binds this instance as that page's view model.
        /// </summary>
        public RemoteDiagnosisPageViewModel()
        {
            _consultationRecordCompare = new ConsultationRecordCompare();
            PluginType = PluginType.RemoteDiagnosis;
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            _meetingLiveManager = AppManager.Instance.GetManager<IMeetingLiveManager>();            
            _remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
            _clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();

            // DoDispose removes these three subscriptions, but not the QC submit subscription
            // added below.
            _remoteDiagnosisManager.ConsultationRecordUpdated += OnConsultationRecordUpdated;
            _remoteDiagnosisManager.ConsultationRecordsChanged += OnConsultationRecordsChanged;
            _remoteDiagnosisManager.StartConsultation += OnStartConsultation;
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();

            AppointmentCommand = new ButtonCommand(OnAddAppointment, "Appointment");
            // Export starts hidden; InitButtonVisible shows it only for TechnicalExpert and
            // Present accounts that lack quality control jurisdiction.
            ExportCommand = new ButtonCommand(OnExportConsultations, "Export") { IsVisible = false };
            ExamRecords = new ObservableCollection<AppointmentExamRecodViewModel>();
            // The Search button and fuzzy search both end in OnRefresh, so they run the same
            // filtered reload.
            SearchCommand = new ButtonCommand(OnRefresh, "Search");
            FuzzySearchCommand = new RelayCommand(OnFuzzySearch);
            SearchMoreCommand = new ButtonCommand(OnExecuteSearchMore, "SearchMore");
            // Filter is assigned a few lines below; the lambda reads it only when the command
            // runs, by which time it is set.
            ShowFilterDetailCommand = new RelayCommand(() =>
            {
                Filter.IsVisible = !Filter.IsVisible;
            });
            // The filter view model wraps the manager's own AppointmentFilter, so its edits and
            // the manager's filter share one object.
            Filter = new ConsultationFilterViewModel(_remoteDiagnosisManager.AppointmentFilter) { IsVisible = false };
            _remoteDiagnosisManager.OnSubmitReportQCHandler += _remoteDiagnosisManager_OnSubmitReportQCHandler;
            ExamRecordDetail = new DiagnosisDetailViewModel(true);
            // Invoke is synchronous, so the constructor returns only after the page is cached on
            // the main thread with this view model attached.
            _platformManager.MainDispatcher.Invoke(() =>
            {
                _uiManager.CachePage<IRemoteDiagnosisPageViewModel>();
                _uiManager.GetCachedPage(typeof(IRemoteDiagnosisPageViewModel)).ViewModel = this;
            });
        }
        #endregion

        #region properties
        /// <summary>
        /// Ordering rule for the list: a record ranked -1 against a new or updated record marks the
        /// place to insert before.
        /// </summary>
        private readonly ConsultationRecordCompare _consultationRecordCompare;
        private readonly IvCloudClientManager _miviVelClientManager;
        private readonly IUIManager _uiManager;
        private readonly IAccountManager _accountManager;
        private readonly IMeetingLiveManager _meetingLiveManager;
        private readonly IClientConfigurationManager _clientConfigurationManager;

        public ButtonCommand AppointmentCommand { get; }
        public ButtonCommand ExportCommand { get; }
        public ObservableCollection<AppointmentExamRecodViewModel> ExamRecords { get; set; }
        /// <summary>
        /// Collects the records that arrive during a refresh and becomes ExamRecords when the
        /// refresh ends.
        /// </summary>
        public ObservableCollection<AppointmentExamRecodViewModel> CacheExamRecords { get; set; }
        public ButtonCommand SearchCommand { get; }
        public ButtonCommand SearchMoreCommand { get; }
        public ICommand ShowFilterDetailCommand { get; }
        public ICommand FuzzySearchCommand { get; }
        public ConsultationFilterViewModel Filter { get; set; }

        /// <summary>
        /// Passed to the export view model for Present accounts in OnExportConsultations.
        /// </summary>
        private bool _onlyExcel;
        public bool OnlyExcel
        {
            get => _onlyExcel;
            set
            {
                _onlyExcel = value;
                OnPropertyChanged(() => OnlyExcel);
            }
        }

        private AppointmentExamRecodViewModel _selectedExamRecord;
        public AppointmentExamRecodViewModel SelectedExamRecord
        {
            get => _selectedExamRecord;
            set
            {
                // Assigning the same record does nothing. A new value first clears chat live
                // subscriptions on the old record, then notifies, then pushes the selection to the
                // manager.
                if (_selectedExamRecord != value)
                {
                    _selectedExamRecord?.ClearChatLiveSubscripitons();
                    _selectedExamRecord = value;
                    OnPropertyChanged(() => SelectedExamRecord);
                    OnConsultationChanged();
                }
            }
        }

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    OnPropertyChanged(() => SearchText);
                }
            }
        }
        public DiagnosisDetailViewModel ExamRecordDetail { get; set; }
        public Role UserRole { get; private set; }

        private string _showFilterVisibility;
        private readonly IRemoteDiagnosisManager _remoteDiagnosisManager;
        private readonly IPlatformManager _platformManager;
        /// <summary>
        /// True while OnRefresh awaits the manager. It sends added records to CacheExamRecords and
        /// makes removal events be ignored.
        /// </summary>
        private bool _isRefresh;
        public string ShowFilterVisibility
        {
            get => _showFilterVisibility;
            set
            {
                _showFilterVisibility = value;
                OnPropertyChanged(() => ShowFilterVisibility);
            }
        }
        /// <summary>
        /// Set in OnClickMenuItem: true only for Present accounts without quality control
        /// jurisdiction.
        /// </summary>
        public bool ifShowOnlyExcel { get; set; }
        public bool IfShowStartTip { get; set; }
        public bool IsCentralHospital { get; set; }
        #endregion

        #region private member
        private void _remoteDiagnosisManager_OnSubmitReportQCHandler(object sender, EventArgs e)
        {
            // Asks the report manager for report infos of the currently selected record without
            // awaiting; the id is null when nothing is selected.
            AppManager.Instance.GetManager<IConsultationReportManager>().GetReortInfosAsync((_remoteDiagnosisManager.SelectedConsultationRecord?.Id));
        }

        /// <summary>
        /// 根据用户权限初始化按钮可见性
        /// </summary>
        private void InitButtonVisible()
        {
            // Sets command visibility, the detail view, filter dates and UserRole from the current
            // account. Quality control jurisdiction takes precedence over the consultation role.
            // With no account detail nothing changes, and any exception is logged rather than
            // thrown.
            try
            {
                var currentAccountDetail = _accountManager.CurrentAccountDetail;
                if (currentAccountDetail != null)
                {
                    if (_miviVelClientManager.Lorvizo.IfCurrenntAccountHasQualityControlJurisdiction())
                    {
                        // Quality control accounts get no filter and no booking. The local images
                        // tab is removed, and the date range spans MinValue to MaxValue, so dates
                        // never narrow their list.
                        this.ShowFilterVisibility = "Collapsed";
                        this.AppointmentCommand.IsVisible = false;
                        this.ExamRecordDetail.TabItems.Remove(this.ExamRecordDetail.LocalDiagnosisImagesViewModel);
                        this._remoteDiagnosisManager.AppointmentFilter.StartDateTime = DateTime.MinValue;
                        this._remoteDiagnosisManager.AppointmentFilter.EndDateTime = DateTime.MaxValue;
                    }
                    else
                    {
                        switch (currentAccountDetail.ConsultationRoleType)
                        {
                            case ConsultationRoleType.TechnicalExpert:
                            case ConsultationRoleType.Present:
                                ExamRecordDetail.IsVisible = true;
                                AppointmentCommand.IsVisible = false;
                                ExportCommand.IsVisible = true;
                                UserRole = Role.Admin;
                                break;
                            case ConsultationRoleType.TreatingPhysician:
                                // Without hospital info the method logs and returns, leaving
                                // UserRole and the Appointment button as they were.
                                if (currentAccountDetail.HospitalInfo == null)
                                {
                                    Logger.WriteLineError("currentAccountDetail HospitalInfo is null");
                                    return;
                                }
                                //是地方医院账户
                                if (currentAccountDetail.HospitalInfo.SuperiorHospitals != null && currentAccountDetail.HospitalInfo.SuperiorHospitals.Any())
                                {
                                    // Only accounts with at least one superior hospital can book
                                    // appointments; an empty or null list falls to the Expert
                                    // branch.
                                    this.AppointmentCommand.IsVisible = true;
                                    this.UserRole = Role.Doctor;
                                }
                                //是中心医院账户
                                else
                                {
                                    this.AppointmentCommand.IsVisible = false;
                                    this.UserRole = Role.Expert;
                                }

                                break;
                            case ConsultationRoleType.FormalReportEditor:
                                AppointmentCommand.IsVisible = false;
                                ExportCommand.IsVisible = false;
                                UserRole = Role.ReportEditor;
                                // Report editors start with both filter ends at today's midnight.
                                var now = DateTime.Now;
                                Filter.StartTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                                Filter.EndTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                                break;
                            default:
                                AppointmentCommand.IsVisible = false;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"InitButtonVisible error:{ex}");
            }
        }

        /// <summary>
        /// Passes the current item count as the offset for the next page. Loaded records return
        /// through ConsultationRecordsChanged and, with _isRefresh false, are inserted into
        /// ExamRecords in compare order.
        /// </summary>
        private async void OnExecuteSearchMore(object obj)
        {
            try
            {
                IsBusy = true;
                await _remoteDiagnosisManager.LoadMoreAppointmentsAsync(ExamRecords.Count);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"LoadMore AppointmentExamRecod ex :{ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnFuzzySearch()
        {
            OnRefresh(null);
        }

        /// <summary>
        /// Copies the search text and filter selections into the manager, then reloads through it.
        /// </summary>
        private async void OnRefresh(object obj)
        {
            _remoteDiagnosisManager.AppointmentFilter.Keyword = SearchText;

            // Follow-up index 0 maps to None and 1 to Complete; any other value, 2 or 5 alike,
            // maps to Unfinished.
            if (Filter.SelectedFollowUpStatus == 0)
            { _remoteDiagnosisManager.FollowUpVisitStatus = FollowUpVisitStatus.None; }
            else if (Filter.SelectedFollowUpStatus == 1)
            { _remoteDiagnosisManager.FollowUpVisitStatus = FollowUpVisitStatus.Complete; }
            else
            { _remoteDiagnosisManager.FollowUpVisitStatus = FollowUpVisitStatus.Unfinished; }

            // Evaluation indexes 0 to 3 are mapped; any other index, such as 4, leaves the
            // manager's previous EvaluateGrade in place.
            if (Filter.SelectedEvaluationType == 0)
            { _remoteDiagnosisManager.EvaluateGrade = EvaluateGrade.All; }
            else if (Filter.SelectedEvaluationType == 1)
            { _remoteDiagnosisManager.EvaluateGrade = EvaluateGrade.NotEvaluate; }
            else if (Filter.SelectedEvaluationType == 2)
            { _remoteDiagnosisManager.EvaluateGrade = EvaluateGrade.Good; }
            else if (Filter.SelectedEvaluationType == 3)
            { _remoteDiagnosisManager.EvaluateGrade = EvaluateGrade.Common; }

            try
            {
                IsBusy = true;
                _isRefresh = true;
                // A fresh cache is made before the refresh starts, so events raised during the
                // refresh fill it from empty.
                CacheExamRecords = new ObservableCollection<AppointmentExamRecodViewModel>();
                // The manager's refresh runs on a pool thread; cache additions are marshalled to
                // the main dispatcher by the change handler.
                await Task.Run(async () =>
                {
                    await _remoteDiagnosisManager.RefreshAppointmentsAsync();
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Refresh AppointmentExamRecod ex :{ex}");
            }
            finally
            {
                // Runs even when the refresh throws, so the list becomes whatever arrived before
                // the failure, possibly nothing. ExamRecords is an auto-property, so the change is
                // raised by hand.
                ExamRecords = CacheExamRecords;
                OnPropertyChanged(() => ExamRecords);
                IsBusy = false;
                // Cleared only after the swap, so removal events are not applied to the old list
                // while it is being replaced.
                _isRefresh = false;
            }
        }

        /// <summary>
        /// Opens the consultation whose id is e. It waits, reloads by patient ID if the record is
        /// missing or complete, waits again, and runs its start command if the record is present,
        /// not complete and the command is visible.
        /// </summary>
        private async void OnStartConsultation(object sender, string e)
        {
            try
            {
                await Task.Delay(1000);
                var record = ExamRecords.FirstOrDefault(x => x.ConsultationRecordId == e);
                if (record == null || record.State == ConsultationState.Complete)
                {
                    var consultationRecord = _remoteDiagnosisManager.GetConsultationRecord(e);
                    SearchText = consultationRecord?.PatientID;
                    // OnRefresh is async void and is not awaited; the delay below is the only wait
                    // before the record is looked up again.
                    OnRefresh(null);
                }
                await Task.Delay(1000);
                record = ExamRecords.FirstOrDefault(x => x.ConsultationRecordId == e);
                if (record != null && record.State != ConsultationState.Complete)
                {
                    if (record.StartConsultationCommand.IsVisible)
                    {
                        _platformManager.MainDispatcher.Invoke(
                            () =>
                            {
                                // Writing the backing field skips the setter, so no property
                                // change is raised, the manager's selection is not updated and no
                                // chat subscriptions are cleared.
                                _selectedExamRecord = record;
                                _selectedExamRecord.StartConsultationCommand?.Execute(true);
                            });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RemoteDiagnosisPageViewModel OnStartConsultation error:{ex}");
            }
        }

        private void OnConsultationRecordsChanged(object sender, CollectionChangedArgs<ConsultationRecord> e)
        {
            // During a refresh, removals are skipped because ExamRecords is about to be replaced
            // by the cache.
            if (e.RemovedItems?.Count() != 0 && !_isRefresh)
            {
                foreach (var item in e.RemovedItems)
                {
                    var existItem = ExamRecords.FirstOrDefault(c => c.ConsultationRecord.Id == item.Id);
                    if (existItem != null)
                    {
                        // The view model is disposed before its removal from the list, which
                        // happens on the main dispatcher.
                        existItem.Dispose();
                        _platformManager.MainDispatcher.Invoke(() => { ExamRecords.Remove(existItem); });
                    }
                }
            }

            if (e.AddedItems?.Count() != 0)
            {
                foreach (var item in e.AddedItems)
                {
                    if (!_isRefresh)
                    {
                        var query = ExamRecords.ToList();
                        var newExamRecord = new AppointmentExamRecodViewModel(item);
                        // Finds the first existing record ranked -1 against the new one and
                        // inserts before it. For [A, B, C] where B is the first match, the new
                        // record goes to index 1; with no match it is appended.
                        var preExamRecord = query.FirstOrDefault(i => _consultationRecordCompare.Compare(i.ConsultationRecord, newExamRecord.ConsultationRecord) == -1);
                        if (preExamRecord == null)
                        {
                            _platformManager.MainDispatcher.Invoke(() =>
                            {
                                ExamRecords.Add(newExamRecord);
                            });
                        }
                        else
                        {
                            var index = ExamRecords.IndexOf(preExamRecord);
                            _platformManager.MainDispatcher.Invoke(() =>
                            {
                                ExamRecords.Insert(index, newExamRecord);
                            });
                        }
                    }
                    else
                    {
                        // During a refresh, records are appended in arrival order with no
                        // compare-based placement.
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            CacheExamRecords.Add(new AppointmentExamRecodViewModel(item));
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the manager's SelectedConsultationRecord equal to the record in the selected row,
        /// or null when none is selected.
        /// </summary>
        private void OnConsultationChanged()
        {
            if (_selectedExamRecord != null)
            {
                _remoteDiagnosisManager.SelectedConsultationRecord = this._selectedExamRecord.ConsultationRecord;
            }
            else
            {
                _remoteDiagnosisManager.SelectedConsultationRecord = null;
            }
        }

        private async void OnAddAppointment(object obj)
        {
            // OnRefresh is passed to the new appointment page view model.
            var addAppointmentPageViewModel = new AddAppointmentPageViewModel(null, OnRefresh);
            await this._uiManager.ShowPageAsync<IAddAppointmentPageViewModel>(addAppointmentPageViewModel, false, false, null, true);
        }

        /// <summary>
        /// Accounts other than Present open the general export page. Present accounts export the
        /// records currently listed, after download of consultation data is started again.
        /// </summary>
        private async void OnExportConsultations(object obj)
        {
            if(this._accountManager.CurrentAccountDetail.ConsultationRoleType != ConsultationRoleType.Present)
            {
                var exportConsultationsViewModel = new ExportConsultationsViewModel();
                await this._uiManager.ShowPageAsync<IExportConsultationsViewModel>(exportConsultationsViewModel);
            }
            else
            {
                //会诊记录不存在，则提示导出要先有会诊记录
                if (this.ExamRecords?.Count <= 0)
                {
                    this._uiManager.ShowMessageBox($"Prompt", $"NoConsultationRecord");
                    return;
                }
                _remoteDiagnosisManager.AgainDownloadConsulationDatas();
                // The constructor flag is true when the manager has no records left downloading
                // right after the downloads are restarted.
                this.exportConsultationRecordViewModel = new ExportConsultationRecordViewModel(this._remoteDiagnosisManager.DownloadingCousultationRecord.Count() == 0)
                {
                    ConsultationRecords = this.ExamRecords.Select(f => f.ConsultationRecord).ToList(),
                    OnlyExcel = this.OnlyExcel
                };
                // The handler unsubscribes itself, so each export page raises at most one finish
                // message here.
                exportConsultationRecordViewModel.ExportZipFinished += OnExportZipFinished;
                await this._uiManager.ShowPageAsync<IExportConsultationRecordViewModel>(exportConsultationRecordViewModel);
            }
            
        }
        /// <summary>
        /// Holds the last Present export view model so OnExportZipFinished can detach from it.
        /// </summary>
        private ExportConsultationRecordViewModel exportConsultationRecordViewModel;
        /// <summary>
        /// On success, reports completion on the main thread with a message that depends on whether
        /// the client is still connected; on failure nothing is shown.
        /// </summary>
        private void OnExportZipFinished(object sender, bool e)
        {
            exportConsultationRecordViewModel.ExportZipFinished -= OnExportZipFinished;
            if (e)
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    if (this._miviVelClientManager.IsConnected)
                    {
                        this._uiManager.ShowMessageBox($"Prompt", $"ExportCompleted");
                    }
                    else
                    {
                        this._uiManager.ShowMessageBox($"Prompt", $"ExportCompletedNetworkDisconnected");
                    }
                });
            }
        }

        /// <summary>
        /// Updates the matching row in place, then moves it to where the comparer now places it.
        /// For [A, B, C, D] with B updated and D the first other row ranked -1, newIndex 3 drops to
        /// 2 because B sits before it. Move(1, 2) gives [A, C, B, D].
        /// </summary>
        private void OnConsultationRecordUpdated(object sender, ConsultationRecord record)
        {
            try
            {
                var existedConsultationRecord = ExamRecords.FirstOrDefault(a => a.ConsultationRecord.Id == record.Id);
                if (existedConsultationRecord != null)
                {
                    // Default target is the last index, used when no other row ranks -1 against
                    // the updated record.
                    var newIndex = ExamRecords.Count() - 1;
                    var oldIndex = ExamRecords.IndexOf(existedConsultationRecord);

                    existedConsultationRecord.Update(record);
                    var newPrevConsultationRecord = ExamRecords.Where(c => c != existedConsultationRecord).ToList().FirstOrDefault(i => _consultationRecordCompare.Compare(i.ConsultationRecord, record) == -1);
                    if (newPrevConsultationRecord != null)
                    {
                        newIndex = ExamRecords.IndexOf(newPrevConsultationRecord);
                        if (oldIndex < newIndex)
                        {
                            newIndex -= 1;
                        }
                    }
                    // An unchanged position needs no move and no dispatcher call.
                    if (oldIndex == newIndex)
                    {
                        return;
                    }
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        // The selection is captured before Move and written back after it.
                        var selectedExamRecord = SelectedExamRecord;
                        ExamRecords.Move(oldIndex, newIndex);
                        SelectedExamRecord = selectedExamRecord;
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnConsultationRecordUpdated error: {ex}");

            }
        }
        protected async override void OnClickMenuItem(object o)
        {
            try
            {
                // Only formal report editors have the start tip hidden; a missing account detail
                // shows it.
                if (_accountManager.CurrentAccountDetail?.ConsultationRoleType == ConsultationRoleType.FormalReportEditor)
                {
                    IfShowStartTip = false;
                    OnPropertyChanged(() => IfShowStartTip);
                }
                else
                {
                    IfShowStartTip = true;
                    OnPropertyChanged(() => IfShowStartTip);
                }

                // Central hospital means the account has any lower hospitals; an account without
                // hospital info is not one.
                if (_accountManager.CurrentAccountDetail?.HospitalInfo?.LowerHospitals.Count() > 0)
                {
                    IsCentralHospital = true;
                    OnPropertyChanged(() => IsCentralHospital);
                }
                else
                {
                    IsCentralHospital = false;
                    OnPropertyChanged(() => IsCentralHospital);
                }
                // The exam record manager's flag is reset before this page is shown.
                AppManager.Instance.GetManager<IExamRecordManager>().IfFromRemoteDiagnosis = false;
                // Visibility is applied before the page is shown, and the refresh after it;
                // OnRefresh is not awaited.
                InitButtonVisible();
                await _uiManager.ShowPageAsync<IRemoteDiagnosisPageViewModel>(this, true, true);
                OnRefresh(null);

                // Present accounts without quality control jurisdiction get the only-Excel option,
                // which feeds OnlyExcel on export.
                if (_accountManager.CurrentAccountDetail.ConsultationRoleType == ConsultationRoleType.Present && !_miviVelClientManager.Lorvizo.IfCurrenntAccountHasQualityControlJurisdiction())
                {
                    ifShowOnlyExcel = true;
                    OnPropertyChanged(() => ifShowOnlyExcel);
                }
                else
                {
                    ifShowOnlyExcel = false;
                    OnPropertyChanged(() => ifShowOnlyExcel);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show RemoteDiagnosis page ex :{ex}");
            }
        }

        /// <summary>
        /// Detaches the handlers added in the constructor so the manager no longer calls into a
        /// disposed view model.
        /// </summary>
        protected override void DoDispose()
        {
            base.DoDispose();
            _remoteDiagnosisManager.ConsultationRecordUpdated -= OnConsultationRecordUpdated;
            _remoteDiagnosisManager.ConsultationRecordsChanged -= OnConsultationRecordsChanged;
            _remoteDiagnosisManager.StartConsultation -= OnStartConsultation;
        }

        /// <summary>
        /// Prompts only when the manager reports an ongoing consultation and the meeting manager
        /// reports a meeting; otherwise leaving is always allowed.
        /// </summary>
        public override bool CanLeave()
        {
            if (_remoteDiagnosisManager.IsConsultating && _meetingLiveManager.IsMeeting)
            {
                var messageboxResult = MessageBoxResult.No;
                // The synchronous Invoke sets the result before it is checked; the No default
                // keeps the user on the page if no OK comes back.
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    // The box offers OK and Cancel: OK ends the consultation and allows leaving;
                    // any other result keeps the user on the page.
                    messageboxResult = _uiManager.ShowMessageBox("Warning", $"LeavingCurrentPageEndconsultation",
                        MessageBoxButtonEnum.OKCancel);
                });
                if (messageboxResult == MessageBoxResult.OK)
                {
                    // The consultation is ended through the manager before leaving is allowed.
                    _remoteDiagnosisManager.RaiseConsultationFinished();
                    return true;
                }
                return false;
            }
            return true;
        }
        #endregion
    }
}
