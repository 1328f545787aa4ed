/*
 * Keeps a collection of groups of exam-image view models and fills it from ExamData items. Items
 * are either sorted into groups by application name or placed in one hidden group. The constructor
 * reads the boolean setting "PreviewImagesAutoGrouping" to seed IsGrouping, then subscribes to
 * that setting's changes and to the exam data manager's QC-submit event; OnDispose removes both
 * subscriptions. A double-click on an image, or the callback handed to each group, reaches
 * ShowDisplayPage. For the image types it accepts, it opens a display page over every loaded item
 * and then requests a display channel. Changes to Groups and to groups already in it are
 * marshalled through the main dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Common.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Page;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    public abstract class AbstractExamDatasViewModel : TabItemViewModel
    {
        /// <summary>
        /// Backing field for IsGrouping; the setter raises a change notification only when the
        /// value really changes.
        /// </summary>
        private bool _isGrouping = false;
        /// <summary>
        /// Attached to the grouping setting in the constructor and detached in OnDispose; derived
        /// classes supply the reaction to a changed setting.
        /// </summary>
        protected abstract void OnIsGroupbyApplicationValueChanged(object sender, EventArgs eventArgs);

        /// <summary>
        /// Null when the system manager has no parameter under that key, so every use is guarded by
        /// a null check.
        /// </summary>
        protected IUS.Common.Setting.ConfigModel.Parameters.BoolParameter IssGroupbyApplication { get; }
        protected IExamDataManager ExamDataManager { get; }
        protected IPlatformManager PlatformManager { get; }
        protected IUIManager UiManager { get; }

        public global::System.Collections.ObjectModel.ObservableCollection<ExamDataGroupViewModel> Groups { get; }
        public ICommand DoubleClickImageCommand { get; }      

        /// <summary>
        /// Passed to each new ExamDataGroupViewModel as a bool value, so a later change does not
        /// reach groups that already exist.
        /// </summary>
        public bool IsImageDisplay { get; protected set; }
        public bool IsGrouping
        {
            get
            {
                return _isGrouping;
            }
            set
            {
                if (_isGrouping != value)
                {
                    _isGrouping = value;
                    OnPropertyChanged(() => IsGrouping);
                }
            }
        }
        /// <summary>
        /// Together with IfShowAverageScore, filled only by the QC-submit handler; the
        /// auto-property setters raise no notification themselves.
        /// </summary>
        public double AverageScore { get; set; }
        public bool IfShowAverageScore { get; set; }
        /// <summary>
        /// IsGrouping takes the setting's current value before the handler is attached, so only
        /// later changes go through OnIsGroupbyApplicationValueChanged.
        /// </summary>
        protected AbstractExamDatasViewModel() : base("LoadingExamDatas")
        {
            Groups = new global::System.Collections.ObjectModel.ObservableCollection<ExamDataGroupViewModel>();
            UiManager = AppManager.Instance.GetManager<IUIManager>();
            PlatformManager = AppManager.Instance.GetManager<IPlatformManager>();
            ExamDataManager = AppManager.Instance.GetManager<IExamDataManager>();
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            IssGroupbyApplication = systemManager.GetParameter<IUS.Common.Setting.ConfigModel.Parameters.BoolParameter>("PreviewImagesAutoGrouping");
            if (IssGroupbyApplication != null)
            {
                IsGrouping = IssGroupbyApplication.Value;
                IssGroupbyApplication.ValueChanged += OnIsGroupbyApplicationValueChanged;
            }

            DoubleClickImageCommand = new RelayCommand(OnExecuteDoubleClickImage);
            ExamDataManager.OnSubmitQCHandler += ExamDataManager_OnSubmitQCHandler;
        }

        /// <summary>
        /// Copies both values from the manager and raises the notifications by hand, because the
        /// plain auto-properties would not update bindings.
        /// </summary>
        private void ExamDataManager_OnSubmitQCHandler(object sender, EventArgs e)
        {
            AverageScore = ExamDataManager.averageScore;
            OnPropertyChanged(() => AverageScore);

            IfShowAverageScore = ExamDataManager.IfShowAverageScore;
            OnPropertyChanged(() => IfShowAverageScore);
        }
        /// <summary>
        /// The command parameter is ignored unless it is an ExamDataViewModel.
        /// </summary>
        protected virtual void OnExecuteDoubleClickImage(object o)
        {
            var examDataViewModel = o as ExamDataViewModel;
            if (examDataViewModel != null)
            {
                ShowDisplayPage(examDataViewModel.Model);
            }
        }

        /// <summary>
        /// Being async void, nothing can observe its exceptions, so they are caught and logged
        /// here; data types outside the four checked do nothing.
        /// </summary>
        protected async void ShowDisplayPage(ExamData examData)
        {
            try
            {
                Logger.WriteLineInfo("ShowDisplayPage");
                if (examData.DataType == VidType.Srr || examData.DataType == VidType.Vid2 || examData.DataType == VidType.Ivid2 || examData.DataType == VidType.Ires)
                {
                    var pageViewModel = new ExamDatasViewModel(this);
                    // Flattens items from the top-level groups first, then from their direct child
                    // groups, so the page receives the whole loaded set in that order.
                    var previewImages = Groups.SelectMany(g => g.ExamDatas).Select(v => v.Model).ToList();
                    previewImages.AddRange(Groups.SelectMany(g => g.ChildGroups).SelectMany(x => x.ExamDatas).Select(v => v.Model).ToList());
                    pageViewModel.InitializeDatas(previewImages);
                    pageViewModel.SetSelectedExamData(examData);

                    var alsarenDisplayPageViewModel = new AlsarenDisplayPageViewModel(pageViewModel) { IsAlsarenImage = examData.IsAlsarenImage };
                    // The page is shown before the display channel is requested; after
                    // ConfigureAwait(false) the remaining steps may run off the UI thread.
                    await UiManager.ShowPageAsync<IAlsarenDisplayPageViewModel>(alsarenDisplayPageViewModel).ConfigureAwait(false);
                    await AppManager.Instance.GetManager<IDisplayChannelManager>().RequestCreateDisplayChannelAsync(examData).ConfigureAwait(false);

                    AppManager.Instance.GetManager<ISystemManager>();

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"ShowDisplayPage {ex}");
            }

        }
        /// <summary>
        /// Forwards to the virtual OnDispose so derived classes can extend cleanup and call the
        /// base version.
        /// </summary>
        protected override void DoDispose()
        {
            OnDispose();
        }

        /// <summary>
        /// hostIsLorvizo is true only when the runtime type is exactly ExamDatasViewModel, not a
        /// subclass. Grouping follows the setting's current Value, not IsGrouping.
        /// </summary>
        protected async void AddItems(IEnumerable<ExamData> examDatas)
        {
            var hostIsLorvizo = this.GetType() == typeof(ExamDatasViewModel);
            foreach (var item in examDatas)
            {
                if (IssGroupbyApplication != null && IssGroupbyApplication.Value)
                {
                    // Matches on application name ignoring case, so "Abdomen" and "ABDOMEN" land
                    // in one group; this path does not check for duplicate Ids.
                    var group = Groups.FirstOrDefault(x => string.Compare(x.Description, item.Application, StringComparison.OrdinalIgnoreCase) == 0);
                    if (group != null)
                    {
                        PlatformManager.MainDispatcher.Invoke(() =>
                        {
                            group.AddExamData(GetNewExamDataViewModel(item, hostIsLorvizo));
                        });
                        
                    }
                    else
                    {
                        // The new group is filled before it is added to Groups, so only the Add
                        // needs the dispatcher.
                        group = new ExamDataGroupViewModel(IsImageDisplay, ShowDisplayPage) { Description = item.Application };
                        group.AddExamData(GetNewExamDataViewModel(item, hostIsLorvizo));
                        PlatformManager.MainDispatcher.Invoke(() =>
                        {
                            Groups.Add(group);
                        });
                        
                    }
                }
                else
                {
                    if (Groups.Count == 0)
                    {
                        PlatformManager.MainDispatcher.Invoke(() =>
                        {
                            // The ungrouped mode uses one group with IsVisible false, so items
                            // appear without a group header.
                            var group = new ExamDataGroupViewModel(IsImageDisplay, ShowDisplayPage) { IsVisible = false };
                            group.ExamDatas.Add(GetNewExamDataViewModel(item, hostIsLorvizo));
                            Groups.Add(group);
                        });
                        
                    }
                    else
                    {
                        PlatformManager.MainDispatcher.Invoke(() =>
                        {
                            var group = Groups.FirstOrDefault();
                            if (group != null)
                            {
                                // An item whose Id is already in the first group is skipped, which
                                // prevents duplicates when the same data is added twice.
                                var model = group.ExamDatas.FirstOrDefault(x => x.Id == item.Id);
                                if (model == null)
                                {
                                    group.ExamDatas.Add(GetNewExamDataViewModel(item, hostIsLorvizo));
                                }
                            }
                        });
                        
                    }
                }
            }
            // Raised once after all items rather than once per item.
            OnPropertyChanged(() => Groups);
        }

        private ExamDataViewModel GetNewExamDataViewModel(ExamData examData, bool hostIsLorvizo)
        {
            return new ExamDataViewModel(examData, hostIsLorvizo);
        }

        /// <summary>
        /// Only the ExamDatas of the top-level groups are disposed here; items inside child groups
        /// are not included in this loop.
        /// </summary>
        protected virtual void OnDispose()
        {
            if (IssGroupbyApplication != null)
            {
                IssGroupbyApplication.ValueChanged -= OnIsGroupbyApplicationValueChanged;
            }
            ExamDataManager.OnSubmitQCHandler -= ExamDataManager_OnSubmitQCHandler;
            Groups.SelectMany(g => g.ExamDatas).ToList().ForEach(d => d.Dispose());
        }
    }
}
