using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Mode.Interfaces;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile;
using Alsaren.Modules.MeasureModule.Primitives.EFW;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.RenderModule.CustomEventArgs;
using Alsaren.Modules.SequenceModule;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.MeasureModule
{
    /// <summary>
    ///  The service of measurement.
    /// </summary>
    public class MeasureServiceImpl : IMeasureService, IPostInitialize
    {
        /// <summary>
        /// The auto measure provider.
        /// </summary>
        private readonly AutoMeasureProvider _autoMeasureProvider;

        /// <summary>
        /// Measured result holder
        /// </summary>
        private readonly MeasuredResults _measuredResults;

        /// <summary>
        /// The file extension
        /// </summary>
        /// <remarks>
        /// This file is used to store clip image measurement.
        /// </remarks>
        private const string ClipImageMeasureFileIdentity = ".measurement.xml";

        /// <summary>
        /// The singleton instance of clipboard service.
        /// </summary>
        private IClipboardService _clipboardService;

        /// <summary>
        /// The current working foler. 
        /// </summary>
        /// <remarks>
        /// The working folder depends on working application and current working mode.
        /// </remarks>
        private MeasureFolder _currentFolder;

        /// <summary>
        /// The current working item.
        /// </summary>
        /// <remarks>
        /// This item belongs to the current working folder.
        /// </remarks>
        private ITopItem _currentItem;

        /// <summary>
        /// The current working mode.
        /// </summary>
        private MeasureMode _currentMode;

        /// <summary>
        /// The getter of default path.
        /// </summary>
        private readonly Func<bool, string> _defaultPathGetter;

        /// <summary>
        /// The measure ui operation break counter.
        /// </summary>
        private readonly ProcessingBreaker _downloadCurrentItemValueBreak;

        /// <summary>
        /// The timestamp of last frame.
        /// </summary>
        /// <remarks>
        /// This field is used when changing frame.
        /// </remarks>
        private double _lastFrameTime;

        /// <summary>
        /// The getter of preset path.
        /// </summary>
        private Func<bool, string> _pathGetter;

        /// <summary>
        /// The boolean parameter indicating if it is working under preset mode.  
        /// </summary>
        private BoolParameter _presetModeParam;

        /// <summary>
        /// The singleton instance of probe manager. 
        /// </summary>
        private IProbeManager _probeManager;

        /// <summary>
        ///  The singleton instance of render service. 
        /// </summary>
        private IRenderService _renderService;

        /// <summary>
        /// The singleton instace of running exam.
        /// </summary>
        private IRunningExam _runningExam;

        /// <summary>
        /// The singleton instance of sequence manager. 
        /// </summary>
        private ISequenceManager _sequenceManager;

        /// <summary>
        /// The measurement state.
        /// </summary>
        private BaseState _state;

        /// <summary>
        /// The singleton instance of system setting manager.
        /// </summary>
        private ISystemSettingManager _systemSettingManager;

        /// <summary>
        /// The application that working on.
        /// </summary>
        private MeasureApplication _workingApplication;

        /// <summary>
        /// The measurement service state indicates whether the measure result is shown.
        /// </summary>
        private bool _isMeasureResultVisible;

        /// <summary>
        /// The ui update breaker.
        /// </summary>
        private ProcessingBreaker _updateCusorstateBreaker;

        /// <summary>
        /// The retained item.
        /// </summary>
        private ITopItem _retainItem;

        /// <summary>
        /// Raised when measured value changed.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<FetusNode>> ResultsChanged;

        /// <summary>
        /// Exposes the provider created in the constructor. InitializeResultManager initializes it
        /// and UnInitializeResultManager uninitializes it.
        /// </summary>
        public IAutoMeasureProvider AutoMeasureProvider
        {
            get { return _autoMeasureProvider; }
        }

        /// <summary>
        /// Gets or sets measured value
        /// </summary>
        public INamedList<FetusNode> Results
        {
            get { return _measuredResults; }
        }

        /// <summary>
        /// Created once in the constructor and used by MeasuredResults, which writes its profile
        /// lines into the clip-image XML, restores them with CopyFrom on load and removes a
        /// feature's profile line when that feature is removed.
        /// </summary>
        public FlowVelocityProfile FlowVelocityProfile { get; private set; }

        public ScanNode ResultsInCurrentScan { get; private set; }

        /// <summary>
        /// Initializes the one instance of this service
        /// </summary>
        private void InitializeResultManager()
        {
            // hook running exam related event
            if (_runningExam != null)
            {
                _runningExam.CurrentExamChanged += OnCurrentExamChanged; // clear measured results
                // Invoked once right away so results start empty for whichever exam is already
                // current.
                OnCurrentExamChanged(_runningExam, EventArgs.Empty);
            }

            // hook sequence events
            if (_sequenceManager != null)
            {
                _sequenceManager.DeleteLastEntryRequest += SequenceManagerOnDeleteLastEntryRequest;
                _sequenceManager.ClearEntries += SequenceManagerOnClearEntries;
            }

            _autoMeasureProvider.Initialize();

            // hook image display clips
            if (_renderService != null)
            {
                _renderService.ReplayedAdornersCleared += OnReplayedAdornersCleared;
            }

            //Register file serializer on replay image display
            _clipboardService.ImageFileOperator.RegisterAuxiliaryDataSerializer(ClipImageMeasureFileIdentity, _measuredResults.Serialize);

            // The serializer registered above writes results beside a clip image, and this handler
            // reads them back when a clip is shown. Both sides use the same
            // ClipImageMeasureFileIdentity suffix, so the two must stay in step.
            _clipboardService.ClipImageDisplayed += OnClipImageDisplayed;
        }

        /// <summary>
        /// Detaches the handlers attached by InitializeResultManager and checks each service for
        /// null before touching it.
        /// </summary>
        private void UnInitializeResultManager()
        {
            // unhook running exam related event
            if (_runningExam != null)
            {
                _runningExam.CurrentExamChanged -= OnCurrentExamChanged;
            }

            // unhook sequence events
            if (_sequenceManager != null)
            {
                _sequenceManager.DeleteLastEntryRequest -= SequenceManagerOnDeleteLastEntryRequest;
                _sequenceManager.ClearEntries -= SequenceManagerOnClearEntries;
            }

            if (_autoMeasureProvider != null)
            {
                _autoMeasureProvider.UnInitialize();
            }

            if (_renderService != null)
            {
                _renderService.ReplayedAdornersCleared -= OnReplayedAdornersCleared;
            }

            if (_clipboardService != null)
            {
                _clipboardService.ClipImageDisplayed -= OnClipImageDisplayed;
            }
        }

        /// <summary>
        /// Handles the Clear event of the sequenceManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void SequenceManagerOnClearEntries(object sender, EventArgs e)
        {
            // The force-clear transaction raises the clear level, so this ClearAll also removes
            // features that came from a replayed clip image. A plain ClearAll keeps those.
            using (_measuredResults.CreateForceClearAllTranscation())
            {
                _measuredResults.ClearAll();
            }

            //clear any intermediate states if has
            var topItem = GetMeasureCurrentItem();
            // Resetting the current item with Initialize(null) discards any measurement it was in
            // the middle of, since the stored results it would belong to are now gone.
            if (topItem != null)
                topItem.Initialize(null);

            _measuredResults.UpdateIndex();
        }

        /// <summary>
        /// Handles the DeleteLastEntryRequest event of the SequenceManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CancelNotifyEventArgs{IAdornerEntry}"/> instance containing the event data.</param>
        private void SequenceManagerOnDeleteLastEntryRequest(object sender, CancelNotifyEventArgs<IAdornerEntry> e)
        {
            // Only measured features with a creator are handled here; any other entry is left for
            // the sequence manager to delete normally. Once a current item exists the request is
            // cancelled and the deletion is done here, because the feature must also leave the
            // result tree and may be part of the item's unfinished work.
            var measuredFeature = e.Instance as MeasuredFeature;
            if (measuredFeature != null && measuredFeature.Creator != null)
            {
                var creator = measuredFeature.Creator.Root as TopItem;

                var topItem = GetMeasureCurrentItem();
                // Without a current item the event is not cancelled, so the sequence manager
                // deletes the entry itself.
                if (topItem == null)
                    return;

                e.Cancel = true;

                IMeasuredFeature feature = measuredFeature;
                // Walks up to the root feature, because results and the item's AssociatedItem hold
                // top-level features, not sub-features.
                while (feature.Parent != null)
                    feature = feature.Parent;

                // When the entry belongs to the measurement the current item is still drawing,
                // delete-last steps back one sub-item instead of dropping the whole feature.
                // Example: with three selected sub-items, the third is reselected and undone one
                // step. If that leaves it without a feature it leaves SortedSelectedItems, and
                // once the whole associated feature is gone the item is reset and the feature
                // deleted from the results.
                if (topItem.State == ItemStates.Running && topItem == creator && topItem.AssociatedItem.Feature == feature && creator.SortedSelectedItems.Count > 0)
                {
                    var lastIndex = creator.SortedSelectedItems.Count - 1;
                    var last = creator.SortedSelectedItems[lastIndex];
                    creator.SelectItem(last);
                    creator.UnExecute(UnExecuteAction.OneStep);

                    if (last.Feature == null)
                    {
                        creator.SortedSelectedItems.RemoveAt(lastIndex);

                        if (creator.AssociatedItem.Feature == null)
                        {
                            creator.Initialize(null);

                            _measuredResults.DeleteFeature(feature as MeasuredFeature);
                            _measuredResults.UpdateIndex();
                        }
                    }

                    return;
                }
                else
                {
                    //firstly clear the measuring state
                    if (topItem == creator)
                        creator.Initialize(null);

                    // Every other case removes the whole root feature from the results and from
                    // the exam's scan node, then renumbers what remains.
                    _measuredResults.DeleteFeature(feature as MeasuredFeature);
                    _measuredResults.UpdateIndex();
                }
            }
        }

        /// <summary>
        /// Deletes the top feature.
        /// </summary>
        /// <param name="feature">The feature.</param>
        public void DeleteTopFeature(IMeasuredFeature feature)
        {
            // Only root features are accepted; a child feature or null is ignored. DeleteFeature
            // also removes the feature from the current exam's scan node.
            if (feature != null && feature.Parent == null)
            {
                _measuredResults.DeleteFeature(feature as MeasuredFeature);
                _measuredResults.UpdateIndex();
            }
        }

        private void OnReplayedAdornersCleared(object sender, EventArgs e)
        {
            // Requesting Idle clears results. If replayed features survive the clear,
            // ForceChangeState turns the request back into ViewResult, and because that equals the
            // old state no events are raised.
            if (State == MeasurementStatus.ViewResult)
                ForceChangeState(MeasurementStatus.Idle);
        }

        private void OnClipImageDisplayed(object sender, ClipImageDisplayedEventArgs e)
        {
            // Results are cleared first, even when the event carries no clip image, so
            // measurements from a previous clip never carry over.
            _measuredResults.ClearAll();
            if (e != null && e.ClipImage != null)
            {
                // The XML is looked up next to the clip with the same suffix the serializer
                // registered in InitializeResultManager writes with.
                var measureXmlPath = ClipImageFileOperator.GetAuxiliaryFilePath(e.ClipImage, ClipImageMeasureFileIdentity);
                _measuredResults.Deserialize(measureXmlPath, e.AdornerTree, e.VisualAreas);
                var clipImage = e.ClipImage as ClipImage;
                // Percentiles are recomputed from the exam's gestational age; a missing age is
                // passed as -1.
                if (clipImage != null)
                    ScanNode.UpdateGrowthPercentile(_measuredResults, clipImage.Scan.Exam.OBInfo.GestationalAge ?? -1);
            }

            // ignoreSame is false, so the ViewResult rules in ForceChangeState run even when the
            // state already is ViewResult. For example, from Idle with nothing loaded the state
            // stays Idle, while from Running it becomes PauseWithUI.
            ForceChangeState(MeasurementStatus.ViewResult, false);

            CloseMeasureWhenNotAllowMeasure();
        }

        /// <summary>
        /// Closes the measure when not allow measure.
        /// </summary>
        /// <remarks>
        /// This method is invoked after replayed clip image. If the working visual
        /// is specail replay visual and it indicates not allow to measure, this method
        /// will close the measure window if it is displaying. 
        /// </remarks>
        protected virtual void CloseMeasureWhenNotAllowMeasure()
        {
            ISpecialReplayVisual activeVisual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual as ISpecialReplayVisual;
            if (activeVisual != null && !activeVisual.AllowMeasure)
            {
                IWindow window = ServiceManager.Instance.GetService<IUiService>().Top;
                // The top window is matched by its view model name and closed through the view
                // model's own Cancel command.
                if (window.ViewModel != null && window.ViewModel.Name == "MeasureWindow")
                    window.ViewModel.Cancel.Execute(null);
            }
        }

        /// <summary>
        /// on current exam changed handler
        /// </summary>
        /// <param name="sender">
        /// The sender
        /// </param>
        /// <param name="e">
        /// the arguments
        /// </param>
        private void OnCurrentExamChanged(object sender, EventArgs e)
        {
            // Every exam change clears the in-memory results. As with any ClearAll, replayed
            // features are kept unless a force-clear transaction is open.
            _measuredResults.ClearAll();
        }

        /// <summary>
        /// measured value changed handler
        /// </summary>
        /// <param name="sender">
        /// Events sender
        /// </param>
        /// <param name="e">
        /// Argument has old value and new value
        /// </param>

        private void FetusNodesChangedHandler(object sender, CollectionChangedArgs<FetusNode> e)
        {
            // When the last result goes away while viewing results, re-entering ViewResult with
            // ignoreSame false lets ForceChangeState move to Idle, because ViewResult requested
            // from ViewResult becomes Idle when the count is 0.
            if (_measuredResults.Count == 0 && State == MeasurementStatus.ViewResult)
            {
                ForceChangeState(MeasurementStatus.ViewResult, false); //set state for correct visibility of showMeasureUI
            }

            // ResultsChanged is raised for every change of the fetus collection, after any state
            // correction above, and passes the original sender through.
            var handler = ResultsChanged;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Get the scan node to hold measured value.
        /// </summary>
        /// <returns></returns>
        public ScanNode GetScanNode()
        {
            // Returns null when the active visual has no probe, when there is still no current
            // exam after EnsureCurrentExamAvailable, or when the exam refuses the new node.
            // Otherwise the node is looked up by an id built from the exam and the probe's
            // application and is created on first use, so repeated calls for the same application
            // share one node.
            ScanNode scanNode = null;
            var probe = _probeManager.ScanImage.ActiveVisual.Probe;

            //for compitable with old database.
            if (probe != null)
            {
                _runningExam.EnsureCurrentExamAvailable();
                if (_runningExam.CurrentExam != null)
                {
                    var scanNodeId = ScanNodeContext.GenerateScanNodeId(_runningExam.CurrentExam, probe.Application);
                    scanNode = _runningExam.CurrentExam.ScanNodes.TryGetItem(scanNodeId) as ScanNode;
                    if (scanNode == null)
                    {
                        scanNode = new ScanNode(_runningExam.CurrentExam, probe.Application);
                        // AddScanNode returning false means the node was not added, so null is
                        // returned instead of a node the exam does not hold.
                        if (!_runningExam.CurrentExam.AddScanNode(scanNode))
                        {
                            scanNode = null;
                        }
                        else
                        {
                            //ensure scan image created.
                            var scan = _runningExam.CurrentExam.GetScan(null);
                        }
                    }
                }
            }

            return scanNode;
        }

        /// <summary>
        /// ForceChangeState raises this after StateChanged and after any window opening, and only
        /// when IsMeasureRunning actually flips. MeasurementSettings subscribes to it to toggle the
        /// arrow cursor.
        /// </summary>
        public event EventHandler IsMeasureRunningChanged;

        /// <summary>
        /// Raised when state changed.
        /// </summary>
        public event EventHandler<NotifyEventArgs<BaseState>> StateChanged;

        /// <summary>
        /// True only in the ChangingFrame state. Setting it switches between ChangingFrame and
        /// Running, but while IsMeasureRunning's setter holds the cursor-state breaker the state is
        /// not changed here. Afterwards the cine player's frame-change handler is attached when the
        /// state is ChangingFrame and detached otherwise.
        /// </summary>
        public bool IsChangingFrame
        {
            get { return State == MeasurementStatus.ChangingFrame; }
            set
            {
                if (IsChangingFrame != value)
                {
                    // Turning it off always requests Running, not whatever state came before
                    // ChangingFrame.
                    BaseState state = value ? (BaseState) MeasurementStatus.ChangingFrame : MeasurementStatus.Running;
                    if (!_updateCusorstateBreaker.Paused)
                        ForceChangeState(state);
                }
                ICinePlayer cinePlayer = _probeManager.ScanImage.ActiveVisual.CinePlayer;
                if (cinePlayer != null)
                {
                    if (State == MeasurementStatus.ChangingFrame)
                    {
                        cinePlayer.CurrentFrameChanged += OnCurrentFrameChanged;
                        // The starting frame's timestamp is recorded so OnCurrentFrameChanged
                        // clears geometries only when the frame really moves.
                        _lastFrameTime = cinePlayer.CurrentFrame.Timestamp;
                    }
                    else
                    {
                        cinePlayer.CurrentFrameChanged -= OnCurrentFrameChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Setting true requests Running and setting false requests Idle. ForceChangeState may
        /// substitute another state; for example, Idle becomes ViewResult when replayed results
        /// survive the clear.
        /// </summary>
        public bool IsMeasureRunning
        {
            get { return State == MeasurementStatus.Running; }
            set
            {
                if (IsMeasureRunning != value)
                {
                    // Measuring is refused while the replay images come from more than one
                    // patient. A status message is shown and the state stays unchanged. Setting
                    // false is never blocked.
                    if (value && ServiceManager.Instance.GetService<IProbeManager>().ScanImage.AreReplayImagesFromMultiPatients())
                    {
                        ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("KeyNotAvailable");
                        return;
                    }

                    // While the breaker is paused, any IsChangingFrame assignment made during the
                    // transition leaves the state alone.
                    using (_updateCusorstateBreaker.PauseProcessing())
                    {
                        BaseState state = value ? (BaseState) MeasurementStatus.Running : MeasurementStatus.Idle;
                        ForceChangeState(state);
                    }
                }
            }
        }

        /// <summary>
        /// True for the three states in which the measure window is shown. ForceChangeState opens
        /// the window when this flips from false to true.
        /// </summary>
        public bool IsShowMeasureUI
        {
            get { return State == MeasurementStatus.Running || State == MeasurementStatus.PauseWithUI || State == MeasurementStatus.ChangingFrame; }
        }

        /// <summary>
        /// Raised if any visibility property had changed
        /// </summary>
        public event EventHandler VisibilityChanged;

        /// <summary>
        /// Idle and Retain are among the states that hide results; the six listed states show them.
        /// </summary>
        public bool IsShowResults
        {
            get
            {
                return State == MeasurementStatus.Running
                       || State == MeasurementStatus.Pause
                       || State == MeasurementStatus.PauseWithClipImage
                       || State == MeasurementStatus.PauseWithUI
                       || State == MeasurementStatus.ViewResult
                       || State == MeasurementStatus.ChangingFrame;
            }
        }

        /// <summary>
        /// Written only by the constructor and ForceChangeState, so every later change passes
        /// through ForceChangeState and raises StateChanged.
        /// </summary>
        public BaseState State
        {
            get { return _state; }
        }

        #region Constructor

        /// <summary>
        /// The break counter to notify solo visual if delete adorner.
        /// </summary>
        private ProcessingBreaker _deleteAdornerBreaker = new ProcessingBreaker();

        /// <summary>
        /// Cached dependent features.
        /// </summary>
        private readonly List<IMeasuredFeature> _efwDependents = new List<IMeasuredFeature>();

        /// <summary>
        /// Builds the result tree, settings, obstetric provider, EFW and flow profile.
        /// MeasurementSettings already reads the system setting manager from ServiceManager here;
        /// the other service references arrive in PostInitialize.
        /// </summary>
        public MeasureServiceImpl()
        {
            _updateCusorstateBreaker = new ProcessingBreaker();
            // Changes to the application list are forwarded as ApplicationsChanged through
            // OnApplicationsChanged.
            _applications = new NotificationList<MeasureApplication>(OnApplicationsChanged);
            // FetusNodesChangedHandler receives every fetus-level change, so the state and
            // ResultsChanged stay in step with the tree.
            _measuredResults = new MeasuredResults(this, FetusNodesChangedHandler);
            _state = MeasurementStatus.Idle;
            _autoMeasureProvider = new AutoMeasureProvider();

            _downloadCurrentItemValueBreak = new ProcessingBreaker();

            // The default getter is kept in a readonly field so GetPath can fall back to it
            // whenever no getter has been registered.
            _defaultPathGetter = GetDefaultPath;
            _measurementSettings = new MeasurementSettings(this);

            // The result tree is created first because both the obstetric provider and EFW are
            // given it.
            var obGraphs = new ObstetricDataProvider(this, _measuredResults);
            ObstetricDataProvider = obGraphs;
            obGraphs.EFW = new EFW(this, _measuredResults);
            FlowVelocityProfile = new FlowVelocityProfile();

            // Results start visible. IsMeasureResultVisible raises VisibilityChanged only on a
            // real change.
            _isMeasureResultVisible = true;
        }

        /// <summary>
        /// Invoked while current frame changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCurrentFrameChanged(object sender, EventArgs e)
        {
            // Ignored unless the state is ChangingFrame.
            if (State == MeasurementStatus.ChangingFrame)
            {
                ICinePlayer cinePlayer = _probeManager.ScanImage.ActiveVisual.CinePlayer;
                // Comparing timestamps avoids clearing on a notification for the same frame.
                // Example: with a last timestamp of 1.25, a new 1.25 keeps the geometry, while a
                // new 1.30 detaches every feature's geometry and leaves the results themselves in
                // place.
                if (cinePlayer != null && cinePlayer.CurrentFrame.Timestamp != _lastFrameTime)
                {
                    _measuredResults.ClearAllGeometries();
                    _lastFrameTime = cinePlayer.CurrentFrame.Timestamp;
                }
            }
        }

        /// <summary>
        /// A getter registered through RegisterPathGetter takes precedence over the default. A
        /// non-empty base path is combined with the value read from the resource manager under
        /// PathManager/UserDefinedMeasureFolder, with "measure" passed as the default; for a base
        /// of "root" and that default the result is Path.Combine("root", "measure"). An empty or
        /// null base path, or no getter at all, yields an empty string.
        /// </summary>
        public string GetPath(bool isPreset)
        {
            var getter = _defaultPathGetter;
            if (_pathGetter != null)
            {
                getter = _pathGetter;
            }

            if (getter != null)
            {
                var path = getter(isPreset);
                if (!(string.IsNullOrEmpty(path)))
                {
                    var key = ResourceManager.GetValue<string>("PathManager", "UserDefinedMeasureFolder", "measure");
                    return Path.Combine(path, key);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Raises VisibilityChanged only when the value actually changes, so assigning the current
        /// value is silent.
        /// </summary>
        public bool IsMeasureResultVisible
        {
            get { return _isMeasureResultVisible; }
            set
            {
                if (_isMeasureResultVisible != value)
                {
                    _isMeasureResultVisible = value;
                    var handler = VisibilityChanged;
                    if (handler != null)
                        handler(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Gets path when no implementation providede. 
        /// </summary>
        /// <param name="isPreset">
        /// true if the path is for preset, otherwise false.
        /// </param>
        /// <returns>
        /// The one of <see cref="ServiceManager.UserDefinedPath" /> 
        /// and <see cref="IPathManager.FactoryDefaultPath"/>.
        /// </returns>
        private string GetDefaultPath(bool isPreset)
        {
            if (isPreset)
            {
                return ServiceManager.Instance.GetService<IPathManager>().FactoryDefaultPath;
            }
            else
            {
                return ServiceManager.UserDefinedPath;
            }
        }

        /// <summary>
        /// Resolves every dependent service first, because the initializers after it subscribe to
        /// their events. Order matters here: MeasureAppMetas must exist before InitializeAppManager
        /// reads IsCacheMeasureApplication, and MeasuredResults needs the sequence manager before
        /// any feature is added.
        /// </summary>
        void IPostInitialize.PostInitialize()
        {
            _runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            _probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            _clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            _renderService = ServiceManager.Instance.GetService<IRenderService>();
            _sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();

            _measureAppMetas = new MeasureAppMetas(this, _probeManager);

            _measuredResults.Initialize(_sequenceManager);
            ((ObstetricDataProvider)ObstetricDataProvider).Initialize(_runningExam);
            InitializeSettingManager();
            InitializeAppManager();
            InitializeResultManager();
            InitializeItemOperationManager();
            // SubscribeLiveVisualUnFreezing dereferences the live visual, so the scan image must
            // already have one at this point.
            SubscribeLiveVisualUnFreezing();

            // SaveMeasureLine decides, for each adorner written to a clip image, whether
            // measurement geometry is saved with it.
            _clipboardService.ImageFileOperator.RegisterAdornerSerializationFilter(SaveMeasureLine);
        }

        /// <summary>
        /// Exit this instance
        /// </summary>
        public void Dispose()
        {
            // ensure dependency ready
            if ((_probeManager == null) || (_runningExam == null) || (_clipboardService == null) || (_systemSettingManager == null) || (_sequenceManager == null) || (_renderService == null))
            {
                // Teardown runs only when all six services were resolved; otherwise this returns
                // without undoing anything.
                return;
            }

            // unhook clipboard related events
            if ((_clipboardService != null) && (_clipboardService.ImageFileOperator != null))
            {
                _clipboardService.ImageFileOperator.UnRegisterAdornerSerializationFilter(SaveMeasureLine);
            }

            if (_probeManager != null && _probeManager.ScanImage.LiveVisual != null)
                _probeManager.ScanImage.LiveVisual.UnFreezing -= OnLiveVisualUnFreezing;

            // uninitialize other
            UnInitializeItemOperationManager();
            // Item operation, result, application and setting managers are released roughly in
            // reverse of their setup in PostInitialize, while the service fields below are still
            // set.
            UnInitializeResultManager();
            UnInitializeAppManager();
            UnInitializeSettingManager();

            // MeasuredResults.UnInitialize throws when Initialize never ran. Reaching this point
            // with a sequence manager means PostInitialize got far enough to pass one in.
            _measuredResults.UnInitialize();

            _measureAppMetas = null;

            // finalize all dependency
            _sequenceManager = null;
            _renderService = null;
            _systemSettingManager = null;
            _clipboardService = null;
            _probeManager = null;
            _runningExam = null;
        }

        /// <summary>
        /// Subscribe LiveVisual's UnFreezing that MeasureService receives unfreeze event.
        /// </summary>
        /// <remarks>
        /// If lastest UnFreezing did not reset trigger, clip image anytime cause a wrongly UnFreezing behavior. No need to clear originally live visual's measured results.
        /// </remarks>
        protected virtual void SubscribeLiveVisualUnFreezing()
        {
            // The base version dereferences LiveVisual, so a scan image without a live visual
            // throws here.
            _probeManager.ScanImage.LiveVisual.UnFreezing += OnLiveVisualUnFreezing;
        }

        /// <summary>
        /// Set the measurement aplpications for adorners.
        /// Only the lines need to go to clipbaord
        /// 
        /// </summary>
        /// <param name="adorner">The adorner to save</param>
        /// <returns>For adorner is measurd Geometry, return wether Geometry need to save, otherwise null</returns>
        private bool? SaveMeasureLine(IAdorner adorner)
        {
            if (adorner is GeometryFeature)
            {
                // The setting decides whether measurement geometry is saved. Returning null for
                // every other adorner tells the image file operator that this filter makes no
                // decision about it.
                return _measurementSettings.IsSaveMeasureAdornerToClipBoard;
            }

            return null; // Not supported here, no other branch.
        }

        /// <summary>
        /// Pauses the measuring.
        /// </summary>
        public void PauseMeasuring()
        {
            // ForceChangeState pauses only from Running or ChangingFrame. From PauseWithUI or
            // PauseWithClipImage it lands in PauseWithClipImage, and from any other state nothing
            // changes.
            ForceChangeState(MeasurementStatus.Pause);
        }

        /// <summary>
        /// Resumes measuring.
        /// </summary>
        public void ResumeMeasuring()
        {
            // Only the two plain pause states resume; PauseWithUI and every other state are left
            // as they are.
            if (State == MeasurementStatus.Pause || State == MeasurementStatus.PauseWithClipImage)
            {
                ForceChangeState(MeasurementStatus.Running);
            }
        }

        /// <summary>
        /// Registers the path getter.
        /// </summary>
        /// <param name="pathGetter">The preset path geter.</param>
        /// <remarks>
        /// Setup service is expected to use this method. At that time, user can not access user defined path config.
        /// </remarks>
        public void RegisterPathGetter(Func<bool, string> pathGetter)
        {
            // Replaces any earlier getter. Passing null makes GetPath fall back to the default
            // getter.
            _pathGetter = pathGetter;
        }

        #region private methods

        /// <summary>
        /// Handles the UnFreezing event of the LiveVisual control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FreezingEventArgs"/> instance containing the event data.</param>
        private void OnLiveVisualUnFreezing(object sender, FreezingEventArgs e)
        {
            // Unfreezing normally ends measuring by requesting Idle. With the
            // retain-while-unfreezing setting it may instead keep the current running item
            // (Retain) or just the features EFW depends on (RetainByEfwDependsOnly). The running
            // item takes precedence when both apply.
            BaseState state = MeasurementStatus.Idle;
            if (_measurementSettings.RetainWhileUnFreezing)
            {
                _efwDependents.Clear();
                // The names of the items EFW depends on, matched against feature names below.
                var obItems = ObstetricDataProvider.EFW.MethodGroup.GetDependentItems();
                if (Results != null)
                {
                    foreach (var fetus in Results)
                    {
                        foreach (var folder in fetus)
                        {
                            // A fresh copy for each folder, so each folder can contribute one
                            // feature per dependent name.
                            var index = obItems.ToList();
                            // Walking newest first keeps only the latest feature of each name.
                            // Example: with dependent names X and Y and a folder holding X, Y, X
                            // in that order, the second X and the Y are kept, and the loop stops
                            // because the copy is empty.
                            foreach (var feature in folder.Reverse())
                            {
                                var int32 = index.IndexOf(feature.Name);
                                if (int32 != -1)
                                {
                                    _efwDependents.Add(feature);
                                    index.RemoveAt(int32);
                                }

                                if (index.Count == 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                var current = GetMeasureCurrentItem();
                if (_efwDependents.Count > 0)
                {
                    state = MeasurementStatus.RetainByEfwDependsOnly;
                }

                if (current != null && current.SupportRetain && current.State == Items.ItemStates.Running)
                {
                    state = MeasurementStatus.Retain;
                }
            }

            // Inside a force-clear transaction the clear also removes replayed features. Features
            // cached in _efwDependents only lose their geometry during that clear, because
            // ClearAll checks this cache.
            using (_measuredResults.CreateForceClearAllTranscation())
            {
                ForceChangeState(state); //retain the current measuring state
            }

            // The cache matters only during the transition above. Emptying it keeps later clears
            // from sparing these features.
            _efwDependents.Clear();
        }

        /// <summary>
        /// Creates and shows the measure window.
        /// </summary>
        protected virtual void ShowMeasureWindow()
        {
            // A non-null result from CreateWindow is the condition for asking the UI service to
            // cancel windows with the arguments shown. The window is shown from the completion
            // callback.
            IUiService uiService = ServiceManager.Instance.GetService<IUiService>();
            if (uiService.CreateWindow("MeasureWindow") != null)
                uiService.CancelAllWindow(OnCancelAllWindowDone, false, true, "MeasureWindow");
        }

        private void OnCancelAllWindowDone()
        {
            IUiService uiService = ServiceManager.Instance.GetService<IUiService>();
            IWindow window = uiService.CreateWindow("MeasureWindow");
            if (window != null)
                uiService.ShowUi(window);
        }

        /// <summary>
        /// The event args carry the previous state; handlers read the new one from State.
        /// </summary>
        private void OnStateChanged(BaseState oldState)
        {
            var handler = StateChanged;
            if (handler != null)
                handler(this, new NotifyEventArgs<BaseState>(oldState));
        }

        private void OnIsMeasureRunningChanged()
        {
            var handler = IsMeasureRunningChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Changes to new state but force to update.
        /// </summary>
        /// <param name="newState">The new state.</param>
        /// /// <param name="ignoreSame">If true, the method will do nothing if newState is same.</param>
        private void ForceChangeState(BaseState newState, bool ignoreSame = true)
        {
            // Every state change goes through here. newState is first adjusted by the rules below,
            // based on the requested and the current state, and then stored. Events and UI updates
            // follow only when the stored state actually differs. With ignoreSame false, the
            // adjustment rules and their side effects run even for the current state.
            if (newState == State && ignoreSame)
            {
                return;
            }

            // The derived flags are captured before any change, so transitions of
            // IsMeasureRunning, IsShowMeasureUI and IsShowResults can be detected afterwards.
            var oldState = State;
            var oldIsMeasureRunning = IsMeasureRunning;
            var oldIsShowMeasureUI = IsShowMeasureUI;
            var oldIsShowResult = IsShowResults;

            if (newState == MeasurementStatus.Idle)
            {
                // Idle: a running item is deactivated and results are cleared, with replayed ones
                // removed only inside a force-clear transaction. If anything survives, the state
                // becomes ViewResult instead, so the survivors stay shown.
                var currentItem = GetMeasureCurrentItem();
                if (currentItem != null && currentItem.State == Items.ItemStates.Running)
                {
                    currentItem.OnDeActivate();
                }

                _measuredResults.ClearAll();
                if (_measuredResults.Count > 0)
                {
                    newState = MeasurementStatus.ViewResult;
                }
            }
            else if (newState == MeasurementStatus.ViewResult)
            {
                // ViewResult: from Idle, Retain or ViewResult it needs results, otherwise it
                // becomes Idle. From an active measuring state it becomes PauseWithUI, and from a
                // plain or clip-image pause it becomes PauseWithClipImage, so measuring can still
                // resume.
                if (oldState == MeasurementStatus.Idle || oldState == MeasurementStatus.Retain || oldState == MeasurementStatus.ViewResult)
                {
                    if (_measuredResults.Count == 0)
                    {
                        newState = MeasurementStatus.Idle;
                    }
                }
                else if (oldState == MeasurementStatus.PauseWithUI ||
                         oldState == MeasurementStatus.Running ||
                         oldState == MeasurementStatus.ChangingFrame)
                {
                    newState = MeasurementStatus.PauseWithUI;
                }
                else if (oldState == MeasurementStatus.Pause || oldState == MeasurementStatus.PauseWithClipImage)
                {
                    newState = MeasurementStatus.PauseWithClipImage;
                }
            }
            else if (newState == MeasurementStatus.Retain || newState == MeasurementStatus.RetainByEfwDependsOnly)
            {
                // Retain requests take effect only from Running, ChangingFrame, Pause or Retain.
                // From Idle nothing is retained. From the viewing and UI-pause states everything
                // is cleared and the state becomes Idle.
                var topItem = GetMeasureCurrentItem();
                if (oldState == MeasurementStatus.Running || oldState == MeasurementStatus.ChangingFrame || oldState == MeasurementStatus.Pause || oldState == MeasurementStatus.Retain)
                {
                    // handle the state machine of measure item
                    if (topItem != null && topItem.SelectedItem != null && topItem.SelectedItem.State == Items.ItemStates.Running)
                    {
                        var item = topItem.SelectedItem as MeasureItem;
                        if (item != null)
                            item.State = Items.ItemStates.Finished;
                    }

                    if (newState == MeasurementStatus.Retain)
                    {
                        // Retain keeps only the current item's feature and remembers the item,
                        // which NeedRetain checks later.
                        _measuredResults.ClearAllRetainCurrent();
                        if (topItem != null)
                        {
                            _retainItem = topItem;
                        }
                    }
                    else if (newState == MeasurementStatus.RetainByEfwDependsOnly)
                    {
                        // EFW-only retention deactivates the current item and clears every result
                        // except the cached dependents, which ClearAll only detaches from their
                        // geometry. Folders and modes are then reset to their defaults, the new
                        // current item is reinitialized, and the state settles on Retain.
                        if (topItem != null)
                        {
                            topItem.OnDeActivate();
                        }

                        _measuredResults.ClearAll();
                        if (_workingApplication != null)
                        {
                            foreach (var mode in _workingApplication.Modes)
                            {
                                foreach (var folder in mode.WorkingFolders)
                                {
                                    folder.CurrentItem = folder.DefaultItem;
                                }

                                mode.CurrentFolder = mode.DefaultFolder;
                            }
                        }

                        // Fetched again because resetting the folders above can change which item
                        // is current.
                        topItem = GetMeasureCurrentItem();
                        if (topItem != null)
                        {
                            topItem.Initialize(null);
                        }

                        newState = MeasurementStatus.Retain;
                    }
                }
                else if (oldState == MeasurementStatus.Idle)
                {
                    newState = MeasurementStatus.Idle;
                }
                else if (oldState == MeasurementStatus.PauseWithUI || oldState == MeasurementStatus.PauseWithClipImage || oldState == MeasurementStatus.ViewResult)
                {
                    if (topItem != null && topItem.State == Items.ItemStates.Running)
                    {
                        topItem.OnDeActivate();
                    }

                    _measuredResults.ClearAll();
                    newState = MeasurementStatus.Idle;
                }
            }
            else if (newState == MeasurementStatus.Running)
            {
                // Running: the live visual is frozen, and the cine of every visual not in
                // FreezedSingle is paused before measuring starts.
                FreezeLiveVisual();
                foreach (var visual in _probeManager.ScanImage.CurrentVisuals.Values) // pause all other visual in live iamge
                {
                    if (visual.State != VisualStates.FreezedSingle)
                    {
                        var cine = visual.CinePlayer;
                        if (cine != null)
                        {
                            cine.Pause();
                        }
                    }
                }

                // Starting from Idle resets every folder and mode to its default item and forgets
                // the retained item. From the viewing or UI-pause states the current selection is
                // kept. In all these cases the current item is initialized from scratch.
                if (oldState == MeasurementStatus.Idle || oldState == MeasurementStatus.PauseWithUI || oldState == MeasurementStatus.ViewResult || oldState == MeasurementStatus.PauseWithClipImage) // start new operation
                {
                    if (oldState == MeasurementStatus.Idle)
                    {
                        if (_workingApplication != null)
                        {
                            foreach (var mode in _workingApplication.Modes)
                            {
                                foreach (var folder in mode.WorkingFolders)
                                {
                                    folder.CurrentItem = folder.DefaultItem;
                                }

                                mode.CurrentFolder = mode.DefaultFolder;
                            }
                        }

                        _retainItem = null;
                    }

                    {
                        var topItem = GetMeasureCurrentItem();
                        if (topItem != null)
                        {
                            topItem.Initialize(null);
                        }
                    }
                }
                else if (oldState == MeasurementStatus.Retain)
                {
                    // Resuming from Retain continues the kept item. A finished selected sub-item
                    // triggers the associated item's selection-change preview with null; otherwise
                    // a selected ray without a host area is reinitialized.
                    var topItem = GetMeasureCurrentItem() as TopItem;
                    if (topItem != null)
                    {
                        if (topItem.SelectedItem != null && topItem.SelectedItem.State == Items.ItemStates.Finished)
                        {
                            topItem.AssociatedItem.OnPreviewSelectedItemChanging(null);
                        }
                        else
                        {
                            InitializeIfRaySelected(topItem);
                        }
                    }
                }
                else if (oldState == MeasurementStatus.Pause)
                {
                }
                else if (oldState == MeasurementStatus.ChangingFrame)
                {
                    // Coming back from ChangingFrame only re-anchors a selected ray; other items
                    // continue where they were.
                    var topItem = GetMeasureCurrentItem() as TopItem;
                    InitializeIfRaySelected(topItem);
                }
            }
            else if (newState == MeasurementStatus.PauseWithUI)
            {
            }
            else if (newState == MeasurementStatus.Pause)
            {
                // A pause is taken only from Running or ChangingFrame. The UI and clip-image
                // pauses collapse into PauseWithClipImage, and any other state is left unchanged.
                if (oldState != MeasurementStatus.Running && oldState != MeasurementStatus.ChangingFrame)
                {
                    if (oldState == MeasurementStatus.PauseWithUI || oldState == MeasurementStatus.PauseWithClipImage)
                    {
                        //stays in pause 
                        newState = MeasurementStatus.PauseWithClipImage;
                    }
                    else
                    {
                        newState = oldState;
                    }
                }
            }
            else if (newState == MeasurementStatus.ChangingFrame && oldState == MeasurementStatus.Running)
            {
                // Entering ChangingFrame from Running finishes the running sub-item, notifies the
                // associated item of a selection change with null, and sets the geometry's active
                // point index to -1.
                var topItem = GetMeasureCurrentItem();
                if (topItem != null && topItem.SelectedItem != null && topItem.SelectedItem.State == Items.ItemStates.Running)
                {
                    var selectedItem = topItem.SelectedItem as MeasureItem;
                    if (selectedItem != null)
                    {
                        selectedItem.State = Items.ItemStates.Finished;
                        var topItemCast = topItem as TopItem;
                        if (topItemCast != null)
                            topItemCast.AssociatedItem.OnPreviewSelectedItemChanging(null);

                        var geoFeature = selectedItem.Feature as GeometryFeature;
                        if (geoFeature != null)
                        {
                            geoFeature.ActivePointIndex = -1;
                        }
                    }
                }
            }

            // Nothing below runs unless the adjusted state differs from the old one, so rules that
            // map back to the old state raise no events.
            if (newState != oldState)
            {
                _state = newState;

                if (_state == MeasurementStatus.Idle && _runningExam != null && _runningExam.CurrentExam != null)
                {
                    // Returning to Idle marks the current exam's worksheet XML as out of date.
                    _runningExam.CurrentExam.InvalidateWorksheetXml();
                }
            }
            else
            {
                return;
            }

            if (oldIsMeasureRunning && !IsMeasureRunning)
            {
                // Leaving Running for any other state resets the caliper.
                CaliperExtension.ResetCaliper();
            }

            if (State != oldState)
            {
                OnStateChanged(oldState);
            }

            // The measure window is opened only on the false-to-true edge of IsShowMeasureUI.
            if (!oldIsShowMeasureUI && IsShowMeasureUI)
            {
#pragma warning disable 618
                ShowMeasureWindow();
#pragma warning restore 618
            }
            else if (oldIsShowMeasureUI)
            {
                if (!IsShowMeasureUI)
                {
                }
            }

            // Raised last, after StateChanged and any window opening.
            if (oldIsMeasureRunning != IsMeasureRunning)
            {
                OnIsMeasureRunningChanged();
            }
        }

        /// <summary>
        /// Freeze the live visual, to be overrided by inherited class
        /// </summary>
        protected virtual void FreezeLiveVisual()
        {
            // Called on every transition into Running, including resumes from a pause.
            _probeManager.ScanImage.LiveVisual.Freezed = true;
        }

        /// <summary>
        /// Initializes the if ray selected.
        /// </summary>
        /// <param name="currentItem">The current item.</param>
        /// <remarks>Initialize ray to re create anchor, if the ray selected, so that relocate her when selected.</remarks>
        private void InitializeIfRaySelected(ITopItem currentItem)
        {
            // Only a selected ray whose geometry has no host area is reinitialized. Null items,
            // other item kinds and rays that already have a host area are left alone.
            if (currentItem != null)
            {
                var ray = currentItem.SelectedItem as Ray;
                if (ray != null && ray.GeoFeature != null && ray.GeoFeature.HostArea == null)
                {
                    ray.Initialize(null);
                }
            }
        }
        #endregion
        #endregion

        #region Setting

        /// <summary>
        /// The measurement setting like measure digits.
        /// </summary>
        private readonly MeasurementSettings _measurementSettings;

        public IMeasurementSettings Settings
        {
            get { return _measurementSettings; }
        }

        private void InitializeSettingManager()
        {
            _measurementSettings.Initialize();
        }

        private void UnInitializeSettingManager()
        {
            _measurementSettings.UnInitialize();
        }

        private bool ConvertParameterToBool(string parakey)
        {
            // Any parameter that is not a BoolParameter reads as false.
            var boolp = _systemSettingManager.Parameters[parakey] as BoolParameter;
            return boolp != null && boolp.Value;
        }

        /// <summary>
        /// The measurement settings.
        /// </summary>
        class MeasurementSettings : IMeasurementSettings
        {
            private readonly MeasureServiceImpl _measureService;
            private readonly ISystemSettingManager _systemSettingManager;
            /// <summary>
            /// Used for ResultDigits when the DecimalPlaces parameter does not exist.
            /// </summary>
            const int _decimalPlaces = 2;
            readonly FloatParameter _resultDigitsParameter;
            readonly StringParameter _autoSnapThresholdParameter;
            readonly StringParameter _unFreezingActionParameter;
            readonly StringParameter _efwTableParameter;
            readonly BoolParameter _showGAParameter;
            readonly BoolParameter _showEDDParameter;
            readonly BoolParameter _showPercentileParameter;
            readonly BoolParameter _autoEFWCalculator;
            readonly BoolParameter _addOneWeekkForEDDParameter;
            readonly StringParameter _gaFormatParameter;
            readonly BoolParameter _isSaveMeasureAdornerOnClipBoard;
            /// <summary>
            /// Null until OnUpdateCurrentExamCoefficient or SetPSA assigns a value; until then the
            /// getters return the PSAD defaults. _ppsaCoefficient follows the same rule.
            /// </summary>
            float? _psa = null;
            float? _ppsaCoefficient = null;
            readonly StringParameter _lengthTypeUnitParameter;
            readonly BoolParameter _showArrowCursorParameter;
            readonly StringParameter _defaultStatisticParameter;
            readonly StringParameter _highFrequencyProbeLengthUnitParameter;
            Unit _lengthTypeUnit;
            Unit _highFrequencyProbeLengthUnit;
            StatisticEnum _defaultStatistic;
            StringParameter _efwUnitParameter;
            
            
            /// <summary>
            /// Fixed display order of obstetric item names for the worksheet, built once in the
            /// constructor.
            /// </summary>
            private readonly List<string> _worksheetOBSequence;

            /// <summary>
            /// Raised with a property name for the EFW table, the GA-for-specific-item parameters,
            /// ShowGA, ShowEDD, ShowPercentile and AutoEFWCalculator. Unit, digit and statistic
            /// changes do not raise it.
            /// </summary>
            public event EventHandler<NotifyEventArgs<string>> SettingChanged;

            /// <summary>
            /// Refreshed by OnDecimalPlacesChanged; it is 2 when the DecimalPlaces parameter does
            /// not exist.
            /// </summary>
            public int ResultDigits { get; private set; }

            /// <summary>
            /// Negative infinity when the AutoSnapDistance text is missing, empty or not a number.
            /// </summary>
            public double AutoSnapThreshold { get; private set; }

            /// <summary>
            /// True for any HoldResultUnFreezed value other than "Clear", and false when the
            /// parameter does not exist.
            /// </summary>
            internal bool RetainWhileUnFreezing { get; private set; }

            /// <summary>
            /// These flags read the live system parameter on each call instead of the cached
            /// fields; a missing or non-bool parameter reads as false.
            /// </summary>
            public bool ShowGA
            {
                get { return ParseBool(_systemSettingManager.Parameters["ShowGaAfterMeasure"]); }
            }

            public bool ShowEDD
            {
                get { return ParseBool(_systemSettingManager.Parameters["ShowEDDAfterMeasure"]); }
            }

            public bool ShowPercentile
            {
                get { return ParseBool(_systemSettingManager.Parameters["ShowPercentileAfterMeasure"]); }
            }

            public bool AutoEFWCalculator
            {
                get { return ParseBool(_systemSettingManager.Parameters["AutoEFWCalculator"]); }
            }

            public bool AddOneWeekForEDD
            {
                get { return ParseBool(_systemSettingManager.Parameters["AddOneWeekToEddCalc"]); }
            }

            /// <summary>
            /// Parsed from GADisplayFormat without regard to case; Day when that value is missing
            /// or does not parse.
            /// </summary>
            public Unit GAUnit { get; private set; }

            /// <summary>
            /// Empty when there is no EFW_Table parameter.
            /// </summary>
            public string EFWTable { get; private set; }

            /// <summary>
            /// Reads HoldMeasureLine as captured in the constructor; false when that parameter did
            /// not exist.
            /// </summary>
            public bool IsSaveMeasureAdornerToClipBoard
            {
                get { return ParseBool(_isSaveMeasureAdornerOnClipBoard); }
            }

            #region Measurement Setting
            public bool ShowBriefAnnotation
            {
                get { return ParseBool(_systemSettingManager.Parameters["ShowBriefAnnotation"]); }
            }

            INamedList<ParameterBase> IMeasurementSettings.Parameters
            {
                get { return Parameters; }
            }
            #endregion
            #region Length Type and High Frequency Probe Length Unit

            /// <summary>
            /// A real change reloads the application metas for the active visual's probe, so they
            /// follow the new global setting. Before PostInitialize creates the metas, the value is
            /// only stored.
            /// </summary>
            public Unit LengthTypeUnit
            {
                get { return _lengthTypeUnit; }
                private set
                {
                    if (_lengthTypeUnit != value)
                    {
                        _lengthTypeUnit = value;
                        if (_measureService._measureAppMetas != null)
                        {
                            _measureService._measureAppMetas.ReloadByGlobalSettingsChanged(_measureService._probeManager.ActiveVisualProbe.Name);
                        }
                    }
                }
            }

            /// <summary>
            /// Follows the same reload rule as LengthTypeUnit.
            /// </summary>
            public Unit HighFrequencyProbeLengthUnit
            {
                get { return _highFrequencyProbeLengthUnit; }
                private set
                {
                    if (_highFrequencyProbeLengthUnit != value)
                    {
                        _highFrequencyProbeLengthUnit = value;
                        if (_measureService._measureAppMetas != null)
                        {
                            _measureService._measureAppMetas.ReloadByGlobalSettingsChanged(_measureService._probeManager.ActiveVisualProbe.Name);
                        }
                    }
                }
            }

            #endregion

            #region Worksheet default statistic

            /// <summary>
            /// Starts at the enum's default value and keeps its previous value when the
            /// WorkSheetStatistic text is not recognised.
            /// </summary>
            public StatisticEnum DefaultStatistic
            {
                get { return _defaultStatistic; }
                set
                {
                    if (_defaultStatistic != value)
                    {
                        _defaultStatistic = value;
                    }
                }
            }

            #endregion

            /// <summary>
            /// EFW Unit
            /// </summary>
            public string EFWUnit { get; private set; }

            /// <summary>
            /// Collects the system parameters exposed through IMeasurementSettings.Parameters, in
            /// the order the constructor finds them. DecimalPlaces, AutoSnapDistance,
            /// HoldResultUnFreezed, HoldMeasureLine and ShowArrowCursor are used but not listed.
            /// </summary>
            internal NamedList<ParameterBase> Parameters { get; private set; }

            public List<string> WorksheetOBSequence
            {
                get
                {
                    return _worksheetOBSequence;
                }
            }


            /// <summary>
            /// Each parameter is looked up once and its ValueChanged handler attached if it exists;
            /// most handlers are then called once by hand, so the derived properties have a value
            /// even when the parameter is missing. Exam, probe and clipboard events are attached
            /// later in Initialize, after PostInitialize has resolved those services.
            /// </summary>
            internal MeasurementSettings(MeasureServiceImpl measureService)
            {
                _measureService = measureService;
                _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                Parameters = new NamedList<ParameterBase>();
                // resulit digits
                _resultDigitsParameter = _systemSettingManager.Parameters.TryGetItem("DecimalPlaces") as FloatParameter;
                if (_resultDigitsParameter != null)
                {
                    _resultDigitsParameter.ValueChanged += OnDecimalPlacesChanged;
                }
                // Called unconditionally, so ResultDigits gets the default 2 when the parameter
                // does not exist.
                OnDecimalPlacesChanged(_resultDigitsParameter, EventArgs.Empty);

                _autoSnapThresholdParameter = _systemSettingManager.Parameters.TryGetItem("AutoSnapDistance") as StringParameter;
                if (_autoSnapThresholdParameter != null)
                {
                    _autoSnapThresholdParameter.ValueChanged += OnAutoSnapThresholdChanged;
                }
                OnAutoSnapThresholdChanged(null, null);

                _unFreezingActionParameter = _systemSettingManager.Parameters.TryGetItem("HoldResultUnFreezed") as StringParameter;
                if (_unFreezingActionParameter != null)
                {
                    _unFreezingActionParameter.ValueChanged += OnUnFreezingActionChanged;
                }
                OnUnFreezingActionChanged(null, null);

                // measure defines. efw table
                _efwTableParameter = _systemSettingManager.Parameters.TryGetItem("EFW_Table") as StringParameter;
                if (_efwTableParameter != null)
                {
                    _efwTableParameter.ValueChanged += OnEfwTableChanged;
                    Parameters.Add(_efwTableParameter);
                }
                OnEfwTableChanged(_efwTableParameter, EventArgs.Empty);

                // GA Only related to ShowGA, Specific Item
                foreach (var param in _systemSettingManager.Parameters.OfType<StringParameter>())
                {
                    // Every string parameter in the GATableForSpecificItem section is listed and
                    // raises SettingChanged with its own name.
                    if (param.Meta.Section == "GATableForSpecificItem")
                    {
                        // The lambda reads the name from the sender, so one handler body serves
                        // every parameter in the section.
                        param.ValueChanged += (sender, e) => { OnSettingChanged(((StringParameter)sender).Name); };
                        Parameters.Add(param);
                    }
                }

                // GA setting
                _showGAParameter = _systemSettingManager.Parameters.TryGetItem("ShowGaAfterMeasure") as BoolParameter;
                if (_showGAParameter != null)
                {
                    _showGAParameter.ValueChanged += OnShoGAChanged;
                    Parameters.Add(_showGAParameter);
                }

                // EDD setting
                _showEDDParameter = _systemSettingManager.Parameters.TryGetItem("ShowEDDAfterMeasure") as BoolParameter;
                if (_showEDDParameter != null)
                {
                    _showEDDParameter.ValueChanged += OnShowEddChanged;
                    Parameters.Add(_showEDDParameter);
                }

                // Percentile
                _showPercentileParameter = _systemSettingManager.Parameters.TryGetItem("ShowPercentileAfterMeasure") as BoolParameter;
                if (_showPercentileParameter != null)
                {
                    _showPercentileParameter.ValueChanged += OnShowPercentileParameterValueChanged;
                    Parameters.Add(_showPercentileParameter);
                }

                // setting related to EFW
                _autoEFWCalculator = _systemSettingManager.Parameters.TryGetItem("AutoEFWCalculator") as BoolParameter;
                if (_autoEFWCalculator != null)
                {
                    _autoEFWCalculator.ValueChanged += OnAutoEfwCalculatorValueChanged;
                    Parameters.Add(_autoEFWCalculator);
                }

                // AddOneWeekToEddCalc is listed but has no change handler, so changing it raises
                // no SettingChanged. AddOneWeekForEDD reads it live.
                _addOneWeekkForEDDParameter = _systemSettingManager.Parameters.TryGetItem("AddOneWeekToEddCalc") as BoolParameter;
                if (_addOneWeekkForEDDParameter != null)
                {
                    Parameters.Add(_addOneWeekkForEDDParameter);
                }

                _gaFormatParameter = _systemSettingManager.Parameters.TryGetItem("GADisplayFormat") as StringParameter;
                if (_gaFormatParameter != null)
                {
                    _gaFormatParameter.ValueChanged += OnGADisplayFormatChanged;
                    Parameters.Add(_gaFormatParameter);
                }
                OnGADisplayFormatChanged(_gaFormatParameter, EventArgs.Empty);

                // HoldMeasureLine is read on each call by IsSaveMeasureAdornerToClipBoard and is
                // not listed in Parameters.
                _isSaveMeasureAdornerOnClipBoard = _systemSettingManager.Parameters.TryGetItem("HoldMeasureLine") as BoolParameter;

                _lengthTypeUnitParameter = _systemSettingManager.Parameters.TryGetItem("LengthTypeUnit") as StringParameter;
                if (_lengthTypeUnitParameter != null)
                {
                    _lengthTypeUnitParameter.ValueChanged += OnLengthTypeUnitChanged;
                    Parameters.Add(_lengthTypeUnitParameter);
                }
                OnLengthTypeUnitChanged(_lengthTypeUnitParameter, EventArgs.Empty);// initialize to ensure initial value conforms to CaliperShortcuts.

                _highFrequencyProbeLengthUnitParameter = _systemSettingManager.Parameters.TryGetItem("HighFrequencyProbeLengthUnit") as StringParameter;
                if (_highFrequencyProbeLengthUnitParameter != null)
                {
                    _highFrequencyProbeLengthUnitParameter.ValueChanged += OnHighFrequencyProbeLengthUnitChanged;
                    Parameters.Add(_highFrequencyProbeLengthUnitParameter);
                }
                OnHighFrequencyProbeLengthUnitChanged(_highFrequencyProbeLengthUnitParameter, EventArgs.Empty);// initialize to ensure initial value conforms to CaliperShortcuts.

                //_showArrowCursorParameter default value is true, only settled to false when setted in Config.
                _showArrowCursorParameter = _systemSettingManager.Parameters.TryGetItem("ShowArrowCursor") as BoolParameter;
                if (_showArrowCursorParameter != null)
                {
                    _showArrowCursorParameter.ValueChanged += OnShowArrowCursorChanged;
                }
                OnShowArrowCursorChanged(_showArrowCursorParameter, EventArgs.Empty);

                _defaultStatisticParameter = _systemSettingManager.Parameters.TryGetItem("WorkSheetStatistic") as StringParameter;
                if (_defaultStatisticParameter != null)
                {
                    _defaultStatisticParameter.ValueChanged += OnWorkSheetStatisticChanged;
                    Parameters.Add(_defaultStatisticParameter);
                }
                OnWorkSheetStatisticChanged(_defaultStatisticParameter, EventArgs.Empty);

                _efwUnitParameter = _systemSettingManager.Parameters.TryGetItem("EFWUnit") as StringParameter;
                if (_efwUnitParameter != null)
                {
                    _efwUnitParameter.ValueChanged += OnEFWUnitChanged;
                    Parameters.Add(_efwUnitParameter);
                }
                OnEFWUnitChanged(_efwUnitParameter, EventArgs.Empty);

                _worksheetOBSequence = new List<string>
                {
                    "GS","CRL","BPD","OFD","HC","TCD","CD","BD","OOD","IOD","HL","ULNA","RAD","APAD","TAD","AC","APTD","TTD","AxT","FTA","THD","SL","FL","ThC","TIB","FIB","Ft"
                };

                // Following the owner's running flag hides the arrow cursor while measuring. The
                // immediate call sets its initial visibility, using the render service from
                // ServiceManager.
                _measureService.IsMeasureRunningChanged += OnIsMeasureRunningChanged;
                OnIsMeasureRunningChanged(null, EventArgs.Empty);
            }

            private void OnWorkSheetStatisticChanged(object sender, EventArgs e)
            {
                // Starts from the current value, so unknown texts leave it unchanged. Example:
                // "StatisticMax" gives Max, while "Median" keeps whatever was set before.
                var result = DefaultStatistic;
                if (_defaultStatisticParameter != null && !string.IsNullOrEmpty(_defaultStatisticParameter.Value))
                {
                    switch (_defaultStatisticParameter.Value)
                    {
                        case "StatisticAverage":
                            result = StatisticEnum.Average;
                            break;
                        case "StatisticMin":
                            result = StatisticEnum.Min;
                            break;
                        case "StatisticMax":
                            result = StatisticEnum.Max;
                            break;
                        case "StatisticLast":
                            result = StatisticEnum.Last;
                            break;
                    }
                }
                DefaultStatistic = result;
            }

            /// <summary>
            /// Handles the MeasureRunning Changed event of the VsMeasure control.
            /// </summary>
            /// <param name="sender">The source of the event.</param>
            /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
            private void OnIsMeasureRunningChanged(object sender, EventArgs e)
            {
                // The arrow cursor shows only when ShowArrowCursor does not exist or is true, and
                // no measurement is running.
                bool auxiliaryLineEnabled = _showArrowCursorParameter == null || _showArrowCursorParameter.Value;
                ServiceManager.Instance.GetService<IRenderService>().AuxiliaryLineLayer.IsShowArrowCursor = auxiliaryLineEnabled && !_measureService.IsMeasureRunning;
            }

            /// <summary>
            /// Handles the ShowAllCaliper Changed event of the _showArrowCursorParameter.
            /// </summary>
            /// <param name="sender">The source of the event.</param>
            /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
            private void OnShowArrowCursorChanged(object sender, EventArgs e)
            {
                // Same rule as OnIsMeasureRunningChanged, but the flag is read from the sender. A
                // null sender, as the constructor passes when the parameter is missing, counts as
                // enabled.
                var p = sender as BoolParameter;
                bool auxiliaryLineEnabled = p == null || p.Value;
                ServiceManager.Instance.GetService<IRenderService>().AuxiliaryLineLayer.IsShowArrowCursor = auxiliaryLineEnabled && !_measureService.IsMeasureRunning;
            }

            private void OnAutoEfwCalculatorValueChanged(object sender, EventArgs e)
            {
                OnSettingChanged("AutoEFWCalculator");
            }

            private void OnShowPercentileParameterValueChanged(object sender, EventArgs e)
            {
                OnSettingChanged("ShowPercentile");
            }

            /// <summary>
            /// Refreshes the PSA values whenever the exam, the active visual or the displayed clip
            /// image changes, because GetCurrentExam depends on all three. It needs the owner's
            /// services, so it runs from PostInitialize.
            /// </summary>
            internal void Initialize()
            {
                // get current exam's "Bsa" value
                _measureService._runningExam.CurrentExamChanged += OnUpdateCurrentExamCoefficient;
                _measureService._probeManager.ScanImage.ActiveVisualChanged += OnUpdateCurrentExamCoefficient;
                _measureService._clipboardService.ClipImageDisplayed += OnUpdateCurrentExamCoefficient;
            }

            /// <summary>
            /// Must run while the owner's service fields are still set; Dispose calls it before
            /// clearing them.
            /// </summary>
            internal void UnInitialize()
            {
                _measureService._runningExam.CurrentExamChanged -= OnUpdateCurrentExamCoefficient;
                _measureService._probeManager.ScanImage.ActiveVisualChanged -= OnUpdateCurrentExamCoefficient;
                _measureService._clipboardService.ClipImageDisplayed -= OnUpdateCurrentExamCoefficient;
            }

            public float GetCurrentExamBSA()
            {
                // Falls back to 1.8 when there is no exam or the exam has no BSA value.
                double bsa = 1.8;
                var currentExam = GetCurrentExam();
                if (currentExam != null)
                {
                    if (currentExam.GeneralInfo.BSA.HasValue)
                        bsa = currentExam.GeneralInfo.BSA.Value;
                }
                return (float)bsa;
            }

            public float GetCurrentExamPSA()
            {
                // Returns the last PSA that was set or loaded, or PSAD's default before any is
                // known.
                if (_psa != null)
                    return _psa ?? 0f;
                return PSAD.PSADefaultValue;
            }

            public float GetCurrentExamPPSACoefficient()
            {
                // Same rule as GetCurrentExamPSA, applied to the PPSA coefficient.
                if (_ppsaCoefficient != null)
                    return _ppsaCoefficient ?? 0f;
                return PSAD.PPSACoefficientDefaultValue;
            }

            private void OnUpdateCurrentExamCoefficient(object sender, EventArgs e)
            {
                var currentExam = GetCurrentExam();
                // The defaults are assigned first, so values from a previous exam never survive a
                // change to an exam without them; the exam's own values then override them. Values
                // set through SetPSA or SetPPSACoefficient are overwritten by the next such event.
                _ppsaCoefficient = PSAD.PPSACoefficientDefaultValue;
                _psa = PSAD.PSADefaultValue;
                if (currentExam != null)
                {
                    if (currentExam.URInfo.PPSACoefficient != null)
                        _ppsaCoefficient = (float)currentExam.URInfo.PPSACoefficient;

                    if (currentExam.URInfo.PSA != null)
                        _psa = (float)currentExam.URInfo.PSA;
                }
            }

            public void SetPSA(float psa)
            {
                _psa = psa;
            }

            public void SetPPSACoefficient(float ppsaCoefficient)
            {
                _ppsaCoefficient = ppsaCoefficient;
            }

            public DateTime? GetCurrentPatientBirthday()
            {
                var currentExam = GetCurrentExam();
                if (currentExam != null)
                {
                    return currentExam.Patient.BirthDay;
                }
                return null;
            }

            /// <summary>
            /// A clip image shown on the active visual takes priority, so PSA, BSA and the birthday
            /// come from that clip's exam. Otherwise the running exam's current exam is used, which
            /// may be null.
            /// </summary>
            private ExamInfo GetCurrentExam()
            {
                IClipboardService clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
                IScanImage scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
                ClipImage clipImage = clipboardService.GetClipImage(scanImage.ActiveVisual) as ClipImage;
                if (clipImage != null)
                {
                    return clipImage.Scan.Exam;
                }

                var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
                return runningExam.CurrentExam;
            }

            private void OnSettingChanged(string propertyName)
            {
                var handler = SettingChanged;
                if (handler != null)
                    handler(this, new NotifyEventArgs<string>(propertyName));
            }

            private void OnShoGAChanged(object sender, EventArgs e)
            {
                OnSettingChanged("ShowGA");
            }

            private void OnShowEddChanged(object sender, EventArgs e)
            {
                OnSettingChanged("ShowEDD");
            }

            private void OnEfwTableChanged(object sender, EventArgs e)
            {
                if (_efwTableParameter != null)
                {
                    EFWTable = _efwTableParameter.Value;
                }
                else
                {
                    EFWTable = string.Empty;
                }

                // Raised even when the value did not change, including the call made from the
                // constructor.
                OnSettingChanged("EFWTable");
            }

            private void OnDecimalPlacesChanged(object sender, EventArgs e)
            {
                // Convert.ToInt32 rounds the float to the nearest integer, and halves go to the
                // even number. For example, 2.5 gives 2 and 3.7 gives 4.
                ResultDigits = _resultDigitsParameter == null ? _decimalPlaces : Convert.ToInt32(_resultDigitsParameter.Value);
            }

            private void OnAutoSnapThresholdChanged(object sender, EventArgs e)
            {
                double value;
                // When there is no usable text, the fallback "OFF" fails to parse and the
                // threshold becomes negative infinity. A text of "12" gives 12.
                AutoSnapThreshold = TryParseDouble(_autoSnapThresholdParameter, out value) ? value : double.NegativeInfinity;
            }

            /// <summary>
            /// Handles the ValueChanged event of the _unFreezingActionParameter control.
            /// </summary>
            /// <param name="sender">The source of the event.</param>
            /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
            private void OnUnFreezingActionChanged(object sender, EventArgs e)
            {
                // The comparison is ordinal and case-sensitive, so only the exact text "Clear"
                // clears results on unfreezing; "clear" would retain them.
                if (_unFreezingActionParameter != null && !string.Equals(_unFreezingActionParameter.Value, "Clear"))
                {
                    RetainWhileUnFreezing = true;
                }
                else
                {
                    RetainWhileUnFreezing = false;
                }
            }

            /// <summary>
            /// The display format of GA.
            /// </summary>
            /// <param name="sender">The sender.</param>
            /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
            /// <remarks>
            /// This method must be called priority to other calculation.
            /// </remarks>
            private void OnGADisplayFormatChanged(object sender, EventArgs e)
            {
                Unit result;
                // Enum.TryParse ignores case here, so "day" and "Day" both parse. An empty,
                // missing or unknown value falls back to Day.
                if (_gaFormatParameter != null && !string.IsNullOrEmpty(_gaFormatParameter.Value) && Enum.TryParse(_gaFormatParameter.Value, true, out result))
                {
                    GAUnit = result;
                }
                else
                {
                    GAUnit = Unit.Day;
                }
            }

            /// <summary>
            /// Handles the ValueChanged event of the length type unit parameter.
            /// </summary>
            /// <param name="sender">The sender.</param>
            /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
            private void OnLengthTypeUnitChanged(object sender, EventArgs e)
            {
                Unit result;
                // A unit is accepted only if it parses without regard to case and lists Centimeter
                // among its convertible units; anything else falls back to Centimeter. Assigning
                // through the property reloads the metas only on a real change.
                if (_lengthTypeUnitParameter != null && !string.IsNullOrEmpty(_lengthTypeUnitParameter.Value) && Enum.TryParse(_lengthTypeUnitParameter.Value, true, out result) && result.GetConvertibleUnits().Contains(Unit.Centimeter))
                {
                    LengthTypeUnit = result;
                }
                else
                {
                    LengthTypeUnit = Unit.Centimeter;
                }
            }

            private void OnHighFrequencyProbeLengthUnitChanged(object sender, EventArgs e)
            {
                Unit result;
                // Uses the same acceptance rule as the length type unit.
                if (_highFrequencyProbeLengthUnitParameter != null && !string.IsNullOrEmpty(_highFrequencyProbeLengthUnitParameter.Value) &&
                    Enum.TryParse(_highFrequencyProbeLengthUnitParameter.Value, true, out result) && result.GetConvertibleUnits().Contains(Unit.Centimeter))
                {
                    HighFrequencyProbeLengthUnit = result;
                }
                else
                {
                    HighFrequencyProbeLengthUnit = Unit.Centimeter;
                }
            }

            private void OnEFWUnitChanged(object sender, EventArgs e)
            {
                // Falls back to "auto" when the parameter is missing or empty.
                if (_efwUnitParameter != null && !string.IsNullOrEmpty(_efwUnitParameter.Value)) 
                {
                    EFWUnit = _efwUnitParameter.Value;
                }
                else
                {
                    EFWUnit = "auto";
                }
            }

            private static bool TryParseDouble(StringParameter parameter, out double value)
            {
                // if the parameter is null/empty then parse off
                return double.TryParse(parameter == null || string.IsNullOrEmpty(parameter.Value) ? "OFF" : parameter.Value, out value);
            }

            private bool ParseBool(ParameterBase parameter)
            {
                var p = parameter as BoolParameter;
                return p != null && p.Value;
            }
        }

        /// <summary>
        /// Reference-counted lock that makes the service ignore WorkingModesChanged and
        /// ActiveModeChanged from the active visual while a probe change is in progress. The owner
        /// holds a single instance; each extra lock increments Counter and each Dispose decrements
        /// it. The last Dispose detaches the instance from the owner, so those events are handled
        /// again.
        /// </summary>
        private class WorkingModesChangeBreaker : IDisposable
        {
            private MeasureServiceImpl _owner;

            public int Counter { get; set; }

            public WorkingModesChangeBreaker(MeasureServiceImpl owner)
            {
                if (owner == null)
                {
                    throw new ArgumentNullException("MeasureServiceImpl");
                }

                _owner = owner;
                // The first holder counts as one, so a single Dispose releases it.
                ++this.Counter;
            }

            public void Dispose()
            {
                --this.Counter;
                // An outer lock is still held, so the owner keeps pointing at this instance.
                if (this.Counter > 0)
                {
                    //nested.
                    return;
                }

                this._owner._workingModesChangeBreaker = null;
                this._owner = null;
            }
        }

        /// <summary>
        /// The visual that is active.
        /// </summary>
        private IVisual _activeVisual;

        /// <summary>
        ///  The singleton instance of applications metas. 
        /// </summary>
        private MeasureAppMetas _measureAppMetas;

        /// <summary>
        /// The collection for application.
        /// </summary>
        private readonly NotificationList<MeasureApplication> _applications;

        /// <summary>
        /// Non-null while working-mode updates are locked; both mode-change handlers check it.
        /// </summary>
        private WorkingModesChangeBreaker _workingModesChangeBreaker;

        /// <summary>
        /// Raised whenever applications changed.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<MeasureApplication>> ApplicationsChanged;

        /// <summary>
        /// Raised whenever current item changed.
        /// </summary>
        public event EventHandler CurrentItemChanged;

        /// <summary>
        /// Raised if working application changes.
        /// </summary>
        public event EventHandler WorkingAppplicationChanged;

        /// <summary>
        /// Gets all measurement applications.
        /// </summary>
        public IReadableList<MeasureApplication> Applications
        {
            get { return _applications; }
        }

        /// <summary>
        /// Gets the obstetric datas.
        /// </summary>
        public IObstetricDataProvider ObstetricDataProvider { get; private set; }

        /// <summary>
        ///     Gets the measurement application that fits to current probe and application.  
        /// </summary>
        public MeasureApplication WorkingApplication
        {
            get { return _workingApplication; }
        }

        /// <summary>
        /// Raises the <see cref="E:CurrentItemChanged" /> event.
        /// </summary>
        private void OnCurrentItemChanged()
        {
            var handler = CurrentItemChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void InitializeAppManager()
        {
            // When applications are cached, the list is filled up front with one measure
            // application per non-reserved predefined application. Otherwise applications are
            // created on demand when a probe is loaded.
            if (_measureAppMetas.IsCacheMeasureApplication)
            {
                InitializeApplicationList();
            }
            _presetModeParam = _systemSettingManager.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
            if (_presetModeParam != null)
            {
                _presetModeParam.ValueChanged += OnPresetModeChanged;
            }

            _probeManager.ScanImage.ActiveVisualChanged += OnActiveVisualChanged;
            // Called once right away, so the current active visual is wired up and its application
            // loaded.
            OnActiveVisualChanged(this, EventArgs.Empty);
        }

        private void UnInitializeAppManager()
        {
            if (_activeVisual != null)
            {
                _activeVisual.ProbeChanging -= OnActiveVisualProbeChanging;
                _activeVisual.ProbeChanged -= OnActiveVisualProbeChanged;
                _activeVisual.WorkingModesChanged -= OnActiveVisualWorkingModesChanged;
                _activeVisual.ActiveModeChanged -= OnActiveVisualActiveModeChanged;
                _activeVisual.PreRelease -= OnActiveVisualPreRelease;
                _activeVisual = null;
            }

            if (_measureAppMetas != null && _measureAppMetas.IsCacheMeasureApplication)
            {
                using (_applications.LockOnCollectionChanged())
                {
                    if (_applications.Count > 0)
                    {
                        _applications.Clear();
                    }
                }
            }

            // The parameter is looked up again rather than taken from the field, so the handler is
            // removed from whatever parameter the setting manager holds now.
            _presetModeParam = _systemSettingManager.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
            if (_presetModeParam != null)
            {
                _presetModeParam.ValueChanged -= OnPresetModeChanged;
            }

            _probeManager.ScanImage.ActiveVisualChanged -= OnActiveVisualChanged;
        }

        /// <summary>
        /// Initializes the application list when preset mode.
        /// </summary>
        private void InitializeApplicationList()
        {
            // GetMeasureApplication adds each application with an empty probe name, so all probes
            // share one measure application per non-reserved scan application.
            using (_applications.LockOnCollectionChanged())
            {
                if (_applications.Count > 0)
                {
                    _applications.Clear();
                }
                foreach (var category in _probeManager.PreDefinedApplications)
                {
                    foreach (var app in category.Applications)
                    {
                        if(!app.IsReserved)
                            GetMeasureApplication(app, string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Called when active visual changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnActiveVisualChanged(object sender, EventArgs e)
        {
            // Nothing happens if the active visual is unchanged. Otherwise the handlers move from
            // the old visual to the new one, the measure application is reloaded as if the probe
            // had changed, and measuring stops when the new visual is a special replay visual that
            // forbids measurement.
            if (_activeVisual != _probeManager.ScanImage.ActiveVisual)
            {
                if (_activeVisual != null)
                {
                    _activeVisual.ProbeChanging -= OnActiveVisualProbeChanging;
                    _activeVisual.ProbeChanged -= OnActiveVisualProbeChanged;
                    _activeVisual.WorkingModesChanged -= OnActiveVisualWorkingModesChanged;
                    _activeVisual.ActiveModeChanged -= OnActiveVisualActiveModeChanged;
                    _activeVisual.PreRelease -= OnActiveVisualPreRelease;
                }

                _activeVisual = _probeManager.ScanImage.ActiveVisual;

                if (_activeVisual != null)
                {
                    _activeVisual.ProbeChanging += OnActiveVisualProbeChanging;
                    _activeVisual.ProbeChanged += OnActiveVisualProbeChanged;
                    _activeVisual.WorkingModesChanged += OnActiveVisualWorkingModesChanged;
                    _activeVisual.ActiveModeChanged += OnActiveVisualActiveModeChanged;
                    _activeVisual.PreRelease += OnActiveVisualPreRelease;
                }

                // Calling the probe-changed handler also releases any working-modes lock left over
                // from the old visual.
                OnActiveVisualProbeChanged(this, EventArgs.Empty);
                ISpecialReplayVisual specialReplayVisual = _activeVisual as ISpecialReplayVisual;
                if (specialReplayVisual != null && !specialReplayVisual.AllowMeasure)
                {
                    ForceChangeState(MeasurementStatus.Idle);
                }
            }
        }

        private void OnActiveVisualPreRelease(object sender, EventArgs eventArgs)
        {
            if (_activeVisual != null)
            {
                // Before the visual is released, its results are cleared inside a force-clear
                // transaction, so replayed features go too. In Retain the current item's feature
                // is kept.
                using (_measuredResults.CreateForceClearAllTranscation())
                {
                    if (this.State == MeasurementStatus.Retain)
                        _measuredResults.ClearAllRetainCurrent();
                    else
                        _measuredResults.ClearAll();
                }
            }
        }

        /// <summary>
        /// Called when probe changing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnActiveVisualProbeChanging(object sender, EventArgs e)
        {
            // The returned lock is not kept here. OnActiveVisualProbeChanged releases all locks at
            // once through UnLockUpdateWorkingModes, however many ProbeChanging events came before
            // it.
            LockUpdateWorkingModes();
        }

        /// <summary>
        /// Called when [PresetModeParam changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnPresetModeChanged(object sender, EventArgs args)
        {
            // A preset-mode change rebuilds the application list whether or not applications are
            // cached, drops cached metas, and forgets the working application, mode, folder and
            // item, so the probe-changed handler loads everything again.
            if (_presetModeParam != null)
            {
                InitializeApplicationList();
                _measureAppMetas.ClearCachedApplications();
                _workingApplication = null;
                _currentMode = null;
                _currentFolder = null;
                _currentItem = null;
                OnActiveVisualProbeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Invoked while probe changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnActiveVisualProbeChanged(object sender, EventArgs e)
        {
            // The unlock comes first, so the mode handlers called while loading the application
            // are not skipped.
            UnLockUpdateWorkingModes();
            LoadMeasureApplication();
        }

        /// <summary>
        /// Loads the measure application.
        /// </summary>
        protected virtual void LoadMeasureApplication()
        {
            // Non-reserved scan applications are looked up with an empty probe name, so one
            // measure application serves all probes; a reserved application is keyed by the
            // probe's name. Without an active probe the working application becomes null.
            MeasureApplication app;

            if (_probeManager.ActiveVisualProbe != null)
            {
                var probeName = _probeManager.ActiveVisualProbe.Name;
                var scanApp = _probeManager.ActiveVisualProbe.Application;
                if (scanApp != null && !scanApp.IsReserved)
                    probeName = string.Empty;

                app = LoadApplicationMeta(scanApp, probeName);
            }
            else
            {
                app = null;
            }

            UpdateWorkingApplication(app);
        }

        /// <summary>
        /// Loads the measure application.
        /// </summary>
        /// <param name="scanApp">The scan app.</param>
        /// <param name="probe">The probe name.</param>
        /// <returns>the measure application that load.</returns>
        protected MeasureApplication LoadApplicationMeta(ApplicationInfo scanApp, string probe)
        {
            // The application is found or created first. Its metas are then loaded for the active
            // visual's probe and reloaded for the current global unit settings.
            MeasureApplication app = GetMeasureApplication(scanApp, probe);

            _measureAppMetas.LoadApplicationMeta(app, _activeVisual.Probe.Name); //load measure app emta according to the probe and application.

            if (_probeManager.ActiveVisualProbe != null) //load measure app meta according to the unit setting, and also the selected measure application.
            {
                _measureAppMetas.ReloadByGlobalSettingsChanged(_activeVisual.Probe.Name);
            }

            return app;
        }

        /// <summary>
        /// Called when [ActiveVisual WorkingModes changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CollectionChangedArgs{IMode}"/> instance containing the event data.</param>
        private void OnActiveVisualWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            // While probe-change locks are held, the modes list is rebuilt several times. These
            // events are ignored until the lock is released, and OnActiveVisualProbeChanged
            // applies the final state.
            if (_workingModesChangeBreaker == null)
            {
                AssociateMeasureApplicationModes(WorkingApplication, _activeVisual);
                OnActiveVisualActiveModeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when work mode changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnActiveVisualActiveModeChanged(object sender, EventArgs e)
        {
            if (_workingModesChangeBreaker == null)
            {
                if (WorkingApplication != null)
                {
                    if (_activeVisual != null && _activeVisual.ActiveMode != null)
                    {
                        // The visual's active mode is mapped to a measure mode type, and any
                        // IFlowM mode maps to "TissueTM" instead. The application's current mode
                        // switches only if that mode exists and is working; otherwise the old one
                        // stays.
                        var modeStr = MeasureModeTypes.ToMeasureModeType(_activeVisual.ActiveMode);
                        if (_activeVisual.ActiveMode is IFlowM)
                            modeStr = "TissueTM";
                        var mode = WorkingApplication.Modes.TryGetItem(modeStr);
                        if (mode != null && mode.IsWorking) //if mode changed, so do this.
                        {
                            WorkingApplication.CurrentMode = mode;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates working application.
        /// </summary>
        /// <param name="newApp">The new application that will be set as working application.</param>
        protected void UpdateWorkingApplication(MeasureApplication newApp)
        {
            // Switching applications disassociates the old application's modes, unhooks and
            // unregisters it, then hooks, associates and registers the new one. The current-mode
            // handler runs before association, so the mode, folder and item references follow the
            // new application. Even when the application is unchanged, its modes are re-associated
            // with the active visual.
            if (_workingApplication != newApp)
            {
                //previous application start
                var previous = _workingApplication;
                AssociateMeasureApplicationModes(previous, null); //disassociate active mode

                if (previous != null)
                {
                    previous.CurrentModeChanged -= WorkingApplicationOnCurrentModeChanged;
                    previous.Register(false);
                }
                //previous application end

                _workingApplication = newApp;

                //new application start
                if (_workingApplication != null)
                {
                    _workingApplication.CurrentModeChanged += WorkingApplicationOnCurrentModeChanged;
                }

                WorkingApplicationOnCurrentModeChanged(null, null); //set current mode to working application.
                AssociateMeasureApplicationModes(_workingApplication, _activeVisual);

                if (_workingApplication != null)
                {
                    _workingApplication.Register(true);
                }
                //new application end

                OnWorkingAppplicationChanged();

                // Without caching, each application is created on demand, so the one just left is
                // removed from the list.
                if (!(_measureAppMetas.IsCacheMeasureApplication)) //remove unused always creatred application.
                {
                    _applications.Remove(previous);
                }
            }
            else
            {
                if (_workingApplication != null)
                {
                    AssociateMeasureApplicationModes(_workingApplication, _activeVisual);
                }
            }

            //always invoke this to ensure the status and ui are synchronous.
            OnActiveVisualActiveModeChanged(this, EventArgs.Empty);
        }

        #region local working modes update
        /// <summary>
        /// Called when current mode changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void WorkingApplicationOnCurrentModeChanged(object sender, EventArgs e)
        {
            // The mode, folder and item handlers form a cascade: each moves its subscription to
            // the new object and then calls the next level's handler. A change at any level
            // therefore ends with _currentItem updated and CurrentItemChanged raised if the item
            // differs.
            var mode = (_workingApplication == null ? null : _workingApplication.CurrentMode);

            if (_currentMode != mode)
            {
                if (_currentMode != null)
                {
                    _currentMode.CurrentFolderChanged -= CurrentModeOnCurrentFolderChanged;
                    _currentMode.AssociateModeChanged -= CurrentModeOnAssociateModeChanged;
                }

                _currentMode = mode;

                if (_currentMode != null)
                {
                    //sychronousize current mode to visual.
                    if (_probeManager.ScanImage.ActiveVisual != null)
                    {
                        // The visual's working mode of the matching type is made active, so the
                        // image follows the measurement mode.
                        var bvMode = _probeManager.ScanImage.ActiveVisual.WorkingModes.FirstOrDefault(x => MeasureModeTypes.ToMeasureModeType(x) == _currentMode.ModeType);
                        if (bvMode != null)
                            bvMode.Active = true;
                    }

                    _currentMode.CurrentFolderChanged += CurrentModeOnCurrentFolderChanged;
                    _currentMode.AssociateModeChanged += CurrentModeOnAssociateModeChanged;
                }
                CurrentModeOnCurrentFolderChanged(null, null);
            }
        }

        private void CurrentModeOnAssociateModeChanged(object sender, EventArgs e)
        {
            // A change of the associated scan mode gives the current item another chance to take
            // its value from a previous item.
            CalculateMeasureValueAutomatically();
        }

        /// <summary>
        /// Called when [TopItem changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void CurrentModeOnCurrentFolderChanged(object sender, EventArgs e)
        {
            var folder = (_currentMode == null ? null : _currentMode.CurrentFolder);
            if (_currentFolder != folder)
            {
                if (this._currentFolder != null)
                {
                    this._currentFolder.CurrentItemChanged -= CurrentFolderOnCurrentItemChanged;
                }

                this._currentFolder = folder;

                if (this._currentFolder != null)
                {
                    this._currentFolder.CurrentItemChanged += CurrentFolderOnCurrentItemChanged;
                }

                CurrentFolderOnCurrentItemChanged(null, null);
            }
        }

        /// <summary>
        /// Called when [TopMeasureItem changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void CurrentFolderOnCurrentItemChanged(object sender, EventArgs e)
        {
            // The automatic value copy runs before CurrentItemChanged is raised, so listeners
            // already see any feature it added.
            var item = (_currentFolder == null ? null : _currentFolder.CurrentItem);
            if (_currentItem != item)
            {
                _currentItem = item;
                CalculateMeasureValueAutomatically();
                OnCurrentItemChanged();
            }
        }

        /// <summary>
        /// Pairs each measure mode of the working application with the visual's working mode of the
        /// same type, or with null when no visual is given. The download breaker is paused
        /// meanwhile, which blocks CalculateMeasureValueAutomatically while associations change.
        /// </summary>
        private void AssociateMeasureApplicationModes(MeasureApplication application, IVisual visual)
        {
            if (application != null)
            {
                using (_downloadCurrentItemValueBreak.PauseProcessing())
                {
                    foreach (var measureMode in _workingApplication.Modes)
                    {
                        var visualMode = visual == null ? null : visual.WorkingModes.FirstOrDefault(x => MeasureModeTypes.ToMeasureModeType(x) == measureMode.ModeType);
                        measureMode.AssosiateScanMode(visualMode);
                    }
                }
            }
        }

        /// <summary>
        /// Lock up the updating of the working modes. If adds more than once, must remove the matched times.
        /// </summary>
        private IDisposable LockUpdateWorkingModes()
        {
            //ATTENTION! modes list will update multipled time while probe changed. 
            if (_workingModesChangeBreaker == null)
            {
                // The first lock creates the breaker with Counter 1, and later locks only
                // increment it. Example: three ProbeChanging events leave Counter at 3, and
                // UnLockUpdateWorkingModes disposes three times until the owner's field is null.
                _workingModesChangeBreaker = new WorkingModesChangeBreaker(this);
            }
            else
            {
                ++_workingModesChangeBreaker.Counter;
            }
            return _workingModesChangeBreaker;
        }

        private void UnLockUpdateWorkingModes()
        {
            // Disposes repeatedly because each Dispose only decrements the counter. The loop ends
            // when the last Dispose clears _workingModesChangeBreaker.
            while (_workingModesChangeBreaker != null)
                _workingModesChangeBreaker.Dispose();
        }
        #endregion

        /// <summary>
        /// Gets the measure application.
        /// </summary>
        /// <param name="scanApp">The scan app.</param>
        /// <param name="probe">The probe name.</param>
        /// <returns>a measure application that fits to the scan application and probe.</returns>
        private MeasureApplication GetMeasureApplication(ApplicationInfo scanApp, string probe)
        {
            // Returns the existing application that matches the probe name and scan application.
            // Otherwise it creates one from the scan application's id, name, category and original
            // id, with the species mapped through SpeciesMap (empty when not mapped), and adds it
            // to the list.
            MeasureApplication result = _applications.FirstOrDefault(x => x.EqualsToScanApplication(probe, scanApp));

            if (result == null)
            {
                var category = (scanApp.CategoryName);
                var appSpecies = scanApp.GetSpecies();
                var species = string.Empty;
                if (ApplicationInfo.SpeciesMap.ContainsKey(appSpecies))
                {
                    species = ApplicationInfo.SpeciesMap[appSpecies];
                }

                result = new MeasureApplication(scanApp.Id, scanApp.Name, category, DefinitionPriorityEnum.Notset, probe, scanApp.OriginalId,species);
                _applications.Add(result);
            }

            return result;
        }

        /// <summary>
        /// Raises the <see cref="E:WorkingAppplicationChanged" /> event.
        /// </summary>
        private void OnWorkingAppplicationChanged()
        {
            var handler = WorkingAppplicationChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Closed the applications changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CollectionChangedArgs{MeasureApplication}"/> instance containing the event data.</param>
        private void OnApplicationsChanged(object sender, CollectionChangedArgs<MeasureApplication> e)
        {
            var handler = ApplicationsChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Ensures retained previous state and sync to measure app metas.
        /// </summary>
        /// <param name="measureApplication">The measure application.</param>
        /// <param name="cancelled">if set to <c>true</c> [cancelled].</param>
        public void SaveMeasureApplication(MeasureApplication measureApplication, bool cancelled = false)
        {
            // Nothing happens without an application, or once Dispose has cleared the metas.
            if (measureApplication != null && _measureAppMetas != null)
            {
                if (cancelled)
                {
                    _measureAppMetas.ResetMeasureAppMetas(measureApplication);
                }
                else
                {
                    _measureAppMetas.SaveMeasureAppMetas(measureApplication);
                }
            }
        }
        #endregion

        #region Calculation
        /// <summary>
        /// Get the measurement value from previous item if it has not any adorners.
        /// </summary>
        private void CalculateMeasureValueAutomatically() 
        {
            // Runs only while measuring, for an item that has no feature yet, and not while
            // AssociateMeasureApplicationModes holds the breaker. The value copied from a previous
            // item is then added to the results for the selected fetus.
            if (IsMeasureRunning && _currentItem != null && _currentItem.Feature == null && !_downloadCurrentItemValueBreak.Paused)
            {
                _currentItem.DownloadValueFromPreviousItem();
                _measuredResults.AddItemFeature(_currentItem as TopItem, ObstetricDataProvider.SelectedFetusIndex);
            }
        }
        #endregion

        #region item
        /// <summary>
        /// Occurs when [Caliper changed].
        /// </summary>
        public event EventHandler DepthChanged;

        /// <summary>
        /// Depth related to the AC Ray and FA Ray.
        /// </summary>
        /// <value>
        /// The depth.
        /// </value>
        public FloatValue Depth { get; private set; }

        /// <summary>
        ///     One-time initialization, application resource parepared.
        /// </summary>
        private void InitializeItemOperationManager()
        {
            _renderService.PositionChanged += OnMousePositionChanged;
            _renderService.VisualSelected += OnVisualSelected;
        }

        private void UnInitializeItemOperationManager()
        {
            if (_renderService != null)
            {
                _renderService.PositionChanged -= OnMousePositionChanged;
                _renderService.VisualSelected -= OnVisualSelected;
            }
        }

        /// <summary>
        /// Handles the <see cref="E:VisualSelected" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="VisualSelectedEventArgs"/> instance containing the event data.</param>
        private void OnVisualSelected(object sender, VisualSelectedEventArgs e)
        {
            var item = GetMeasureCurrentItem();
            // While a measurement sub-item is selected, visual-selection clicks are marked
            // handled, so later handlers see the click as consumed.
            if (IsMeasureRunning && item != null && item.SelectedItem != null && e != null && e.Visual != null && !e.Handled)
            {
                e.Handled = true;
            }
        }

        private void OnDepthChanged()
        {
            var handler = DepthChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void Rotate(int delta)
        {
            // A selected ray is rotated by delta. Otherwise, if the associated item is VasPlaques
            // and its current child is a VasPlaqueSplitter with geometry, the splitter rotates.
            // Any other selection ignores the call.
            var current = GetMeasureCurrentItem();
            if (current != null && current.AssociatedItem != null)
            {
                var ray = current.SelectedItem as Ray;
                if (ray != null)
                {
                    ray.Rotate(delta);
                }
                else
                {
                    var vasPlaques = current.AssociatedItem as VasPlaques;
                    if (vasPlaques != null && (vasPlaques.CurrentChildItem is VasPlaques.VasPlaqueSplitter splitter) &&
                        splitter.GeoFeature != null)
                    {
                        splitter.Rotate(delta);
                    }
                }
            }
        }

        /// <summary>
        /// Reselects the current item.
        /// </summary>
        public void ReselectCurrentItem()
        {
            // Deactivating and then activating restarts the current item. After Initialize clears
            // its state it takes a value from a previous item, and AddItemFeature records the
            // result for the selected fetus, or returns without change when the item still has no
            // feature.
            var current = GetMeasureCurrentItem();
            if (current != null)
            {
                current.OnDeActivate();
                current.OnActivate();
                current.Initialize(null);
                current.DownloadValueFromPreviousItem();
                _measuredResults.AddItemFeature(current as TopItem, ObstetricDataProvider.SelectedFetusIndex);
            }
        }

        public void ChangeActiveIndex()
        {
            var current = GetMeasureCurrentItem();
            if (current != null)
                current.ChangeActiveIndex();
        }

        /// <summary>
        ///     Handles the <see cref="E:MousePositionChanged" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">
        ///     The <see cref="VisualAreaEventArgs" /> instance containing the event data.
        /// </param>
        private void OnMousePositionChanged(object sender, VisualAreaEventArgs e)
        {
            #region Execute Item Operation and record value

            // Handles two things on every pointer event: forwarding the pointer action to the
            // current item while measuring and recording any resulting feature, and keeping the
            // live Depth readout. hint decides whether the item receives the point; forwarded is
            // the point it receives, which differs from e.PointInfo only for angles.
            var hint = false;
            var forwarded = e?.PointInfo;

            var topItem = GetMeasureCurrentItem();
            // For a depth item on a tissue whose HEARTRATEVALUECANBESET parameter is true, the
            // event is dropped entirely, so neither the item nor the Depth readout is updated.
            if (topItem != null && topItem.BaseType == MeasureTypes.Depth)
            {
                var ims = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
                if (ims == null)
                    return;

                var av = ims.ActiveVisual;
                if (av != null && av.Tissue != null && av.Tissue.GetParameterValue(RecordParams.HEARTRATEVALUECANBESET, false))
                    return;
            }

            // The item receives points only while measuring with a selected sub-item, for an
            // unhandled event inside a visual area that has a mode and is not the top bar.
            if (IsMeasureRunning && topItem != null && topItem.SelectedItem != null && e != null && !e.Handled && e.PointInfo != null && e.PointInfo.VisualArea != null && e.PointInfo.VisualArea.Mode != null && e.PointInfo.VisualArea.VisualAreaType != VisualAreaTypeEnum.TopBar)
            {
                var selectedItem = topItem.SelectedItem;
                var pointInfo = e.PointInfo;
                var visualMode = pointInfo.VisualArea.Mode;
                // A click is a press, a release (Rect and the Doppler trace act on it), a double click
                // (it ends a polyline) or a touch (the cardiac axis).
                if (pointInfo.Action == PointAction.LeftButtonDown || pointInfo.Action == PointAction.LeftButtonUp ||
                    pointInfo.Action == PointAction.MouseDoubleClick || pointInfo.Action == PointAction.TouchDown)
                {
                    // A click in a mode outside the selected item's SupportedModes makes that mode
                    // and its visual active and is not forwarded. A click in a supported mode is
                    // forwarded.
                    if (!selectedItem.BaseType.SupportedModes.Contains(visualMode.ModeType))
                    {
                        visualMode.Active = true;
                        if (!visualMode.Visual.Active)
                        {
                            visualMode.Visual.Active = true;
                        }
                    }
                    else
                    {
                        hint = true;
                    }
                }
                else if (pointInfo.Action == PointAction.RightButtonDown || e.PointInfo.Action == PointAction.MouseMove || e.PointInfo.Action == PointAction.WheelMove || e.PointInfo.Action == PointAction.TouchMove)
                {
                    // Right-button presses, mouse moves, wheel moves and touch moves are forwarded
                    // without checking the mode.
                    hint = true;
                }

                // The angle places a point on Move and drags its active point on Active, while Move is
                // the traces' pointer move: a press and a move reach it under its own names.
                if (hint && selectedItem is Angle && (pointInfo.Action == PointAction.LeftButtonDown || pointInfo.Action == PointAction.MouseMove))
                {
                    forwarded = new PointInfo(pointInfo.VisualArea, pointInfo.Action == PointAction.MouseMove ? PointAction.Active : PointAction.Move,
                        pointInfo.LogicPoint, pointInfo.PhyPoint, pointInfo.ContainerBound, pointInfo.XUnit, pointInfo.YUnit, pointInfo.OriginalSource, pointInfo.DragItem);
                }
            }

            if (hint)
            {
                // Execution runs with the delete-adorner breaker paused. A true result is followed
                // by AddItemFeature, which records the feature or, if it is already tracked, moves
                // it to the end of the sequence.
                using (_deleteAdornerBreaker.PauseProcessing())
                {
                    if (topItem.Execute(forwarded))
                    {
                        _measuredResults.AddItemFeature(topItem as TopItem, ObstetricDataProvider.SelectedFetusIndex);
                    }
                }
            }
            #endregion

            #region Update Caliper
            // The Depth readout is kept only while measuring with a depth item. In every other
            // case it is set to null and DepthChanged is raised, on each pointer event.
            if (IsMeasureRunning && _currentItem != null && _currentItem.BaseType == MeasureTypes.Depth && e != null && e.PointInfo != null && e.PointInfo.VisualArea != null)
            {
                if (Depth == null)
                {
                    Depth = new FloatValue("Depth");
                }

                var visualMode = e.PointInfo.VisualArea.Mode;
                // The point counts if its mode is active, or, when the mode is inactive, if the
                // visual's flow has the DEPTH parameter set.
                if (visualMode != null &&
                    (visualMode.Active ||
                    (!visualMode.Active && visualMode.Visual != null && visualMode.Visual.Flow != null && visualMode.Visual.Flow.GetParameterValue(RecordParams.DEPTH, false))))
                {
                    // convert logic to physical to get it Unit
                    var value = e.PointInfo.LogicPoint.Y > 0
                                   ? e.PointInfo.VisualArea.ViewPort.Physical.Convert(e.PointInfo.LogicPoint).Y
                                   : float.MinValue;

                    // A logic Y of 0 or below yields float.MinValue, which the check below turns
                    // into 0; a converted value outside float's range also becomes 0. Example: a
                    // logic Y of -3 gives Depth 0 in the point's Y unit.
                    var unit = e.PointInfo.YUnit;
                    // DepthChanged fires when the value or the unit differs from the stored one.
                    if ((Depth.Value != value) ||
                        (Depth.Unit != unit))
                    {
                        Depth.Value = (float)value;
                        if (Depth.Value >= float.MaxValue || Depth.Value <= float.MinValue)
                        {
                            Depth.Value = 0;
                        }
                        Depth.Unit = unit;
                        OnDepthChanged();
                    }
                }
            }
            else
            {
                Depth = null;
                OnDepthChanged();
            }
            #endregion
        }

        #endregion

        private ITopItem GetMeasureCurrentItem()
        {
            // Reads the chain working application, current mode, current folder, current item each
            // time, and returns null if any link is missing.
            if (WorkingApplication != null)
            {
                var mode = WorkingApplication.CurrentMode;
                if (mode != null)
                {
                    var folder = mode.CurrentFolder;
                    if (folder != null)
                    {
                        return folder.CurrentItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// True only for the item remembered on entering Retain, while it still supports retain and
        /// is running. _retainItem is cleared when measuring starts from Idle.
        /// </summary>
        [Obsolete("Will be discared after AdornerEntry serialization be implemented and invoke rule refactored.")]
        internal bool NeedRetain(ITopItem item)
        {
            return item != null && this._retainItem != null && this._retainItem == item && item.SupportRetain && item.State == Items.ItemStates.Running;
        }

        /// <summary>
        /// Remembers which fetus index and folder key a tracked feature was filed under, so removal
        /// can find its folder node directly.
        /// </summary>
        private class MeasuredFeatureNode
        {
            public MeasuredFeature Feature { get; private set; }

            public int FetusIndex { get; private set; }

            public string FolderKey { get; private set; }

            public MeasuredFeatureNode(int fetusIndex, string folderKey, MeasuredFeature feature)
            {
                FetusIndex = fetusIndex;
                FolderKey = folderKey;
                Feature = feature;
            }
        }

        /// <summary>
        /// Result tree of fetus nodes that hold folder nodes that hold features, plus _sequences,
        /// which lists tracked features in the order they were last added or loaded.
        /// AddItemFeature, RemoveFeature and the clear methods keep the tree, the sequence and the
        /// sequence manager's entries in step. Deletions requested through the sequence manager are
        /// refused, so removal goes through this class.
        /// </summary>
        public class MeasuredResults : ResultsNode<FetusNode>, IMeasuredResults
        {
            private readonly MeasureServiceImpl _measureServiceImpl;

            /// <summary>
            /// Count of open force-clear transactions. While it is above zero, ClearAll also
            /// removes replayed features.
            /// </summary>
            private int _forceClearLevel;

            /// <summary>
            /// Newest feature at the end. GetLast walks it from the end, and ClearAll iterates a
            /// copy of it.
            /// </summary>
            private readonly LinkedList<MeasuredFeatureNode> _sequences = new LinkedList<MeasuredFeatureNode>();

            private ISequenceManager _sequenceManager;

            /// <summary>
            /// Nestable: each instance raises the level when created and lowers it on Dispose, so
            /// callers wrap it in a using block.
            /// </summary>
            private class ForceClearAllTranscation : IDisposable
            {
                private readonly MeasuredResults _measuredResults;

                public ForceClearAllTranscation(MeasuredResults measuredResults)
                {
                    _measuredResults = measuredResults;
                    _measuredResults._forceClearLevel++;
                }

                public void Dispose()
                {
                    _measuredResults._forceClearLevel--;
                }
            }

            /// <summary>
            /// The callback receives changes of the fetus collection; the service passes
            /// FetusNodesChangedHandler.
            /// </summary>
            public MeasuredResults(MeasureServiceImpl measureServiceImpl, CollectionChangedEventHandler<FetusNode> childNodesChangedCallback = null)
                : base("RunningResults", childNodesChangedCallback)
            {
                _measureServiceImpl = measureServiceImpl;
            }

            /// <summary>
            /// Must run before any feature is added, because adding and removing features use the
            /// sequence manager. A null manager throws.
            /// </summary>
            internal void Initialize(ISequenceManager sequenceManager)
            {
                if (sequenceManager == null)
                {
                    throw new ArgumentNullException("sequenceManager");
                }

                _sequenceManager = sequenceManager;
                _sequenceManager.DeleteAdornerEntryRequest += SequenceManagerOnDeleteAdornerEntryRequest;
            }

            /// <summary>
            /// Throws when Initialize never ran or UnInitialize already did.
            /// </summary>
            internal void UnInitialize()
            {
                if (_sequenceManager == null)
                {
                    throw new ArgumentNullException("sequenceManager");
                }

                _sequenceManager.DeleteAdornerEntryRequest -= SequenceManagerOnDeleteAdornerEntryRequest;
                _sequenceManager = null;
            }

            private void SequenceManagerOnDeleteAdornerEntryRequest(object sender, CancelNotifyEventArgs<IAdornerEntry> e)
            {
                //Since measurement opration is reversable, the measured adorners
                //just can not be removed from sequence manager, otherwise, the measured
                //result will be out of date.
                if (e.Instance is IMeasuredFeature)
                {
                    e.Cancel = true;
                }
            }

            /// <summary>
            /// Adds the specified fetus node.
            /// </summary>
            /// <param name="item">The fetus node.</param>
            internal override bool Add(FetusNode item)
            {
                // Fetus indices are unique: a node with an existing index replaces the old one at
                // the same position, and an error is logged. Returns false when the old node could
                // not be removed, and otherwise what base.Add returns for new indices.
                var node = this.FirstOrDefault(x => x.FetusIndex == item.FetusIndex);
                if (node != null)
                {
                    Logger.WriteLineError("Fetus with same index {0} already exist, will be removed.", node.FetusIndex);

                    var index = this.IndexOf(node);
                    if (this.Remove(node))
                    {
                        Insert(index, item);
                        return true;
                    }
                }
                else
                {
                    return base.Add(item);
                }

                return false;
            }

            /// <summary>
            /// Ignores items without a folder, mode and application, or whose associated item has
            /// no feature. A feature already tracked is only moved to the end of the sequence and
            /// re-added to the sequence manager. A new one is filed under its fetus and folder,
            /// which are created as needed, and also recorded in the current exam's scan node.
            /// Example: a feature added twice keeps one tree entry but becomes the newest entry for
            /// delete-last.
            /// </summary>
            internal void AddItemFeature(TopItem item, int fetusIndex = -1)
            {
                if (item == null || item.Folder == null || item.Folder.Mode == null || item.Folder.Mode.Application == null || item.AssociatedItem.Feature == null)
                    return;

                var feature = item.AssociatedItem.Feature;
                var featureNode = _sequences.FirstOrDefault(x => x.Feature == feature);
                if (featureNode != null)
                {
                    //remove and sycn to adorners
                    this._sequences.Remove(featureNode);
                    this._sequenceManager.RemoveEntry(featureNode.Feature);
                }
                else
                {
                    // not alreayd exist
                    var folderName = item.Folder.Name;
                    var applicationName = item.Folder.Mode.Application.Id;
                    var applicatonDesctiption = item.Folder.Mode.Application.Description;
                    var modeType = MeasureModeTypes.GetModeNameForWorkSheet(item.Folder.Mode);
                    // The folder key combines the application id, the worksheet mode name and the
                    // folder name; RemoveFeature finds the folder through the same key stored in
                    // MeasuredFeatureNode.
                    var folderNodeKey = FolderNode.FormateName(applicationName, modeType, folderName);
                    featureNode = new MeasuredFeatureNode(fetusIndex, folderNodeKey, feature);

                    using (this.LockOnCollectionChanged())
                    {
                        var fetusNode = TryGetFetusNode(fetusIndex);
                        if (fetusNode == null)
                        {
                            // A missing fetus node is created for the given index, for example the
                            // default -1.
                            fetusNode = new FetusNode(fetusIndex, null, null);
                            Add(fetusNode);
                        }

                        using (fetusNode.LockOnCollectionChanged())
                        {
                            var folderNode = fetusNode.TryGetItem(folderNodeKey);
                            if (folderNode == null)
                            {
                                folderNode = new FolderNode(applicationName, applicatonDesctiption, modeType, folderName);
                                fetusNode.Add(folderNode);
                            }

                            // FetusIndex and renumbering are set only if the folder accepts the
                            // feature; the sequence entry below is added either way.
                            if (folderNode.Add(feature)) //note: while delete geometry in item exit, dependents items will detach geometry without notification.
                            {
                                feature.FetusIndex = fetusIndex;
                                UpdateIndex();
                            }
                        }
                    }

                    // The scan node is the exam-side copy. It is skipped when GetScanNode returns
                    // null, for example when there is no probe or no exam.
                    var scanNode = _measureServiceImpl.GetScanNode();
                    if (scanNode != null)
                    {
                        scanNode.AddMeasuredFeature(fetusIndex, applicationName, applicatonDesctiption, modeType, folderName, feature);
                    }
                }

                _sequences.AddLast(featureNode);
                _sequenceManager.AddEntry(featureNode.Feature);
            }

            /// <summary>
            /// Iterates a copy because RemoveFeature edits _sequences. A feature from a replayed
            /// clip is kept unless a force-clear transaction is open. A cached EFW dependent only
            /// loses its geometry and stays in the tree and the sequence. Any other feature is
            /// removed. Example: with one live and one replayed feature and no transaction, only
            /// the replayed one remains.
            /// </summary>
            internal void ClearAll()
            {
                // using solver for clear measure function, non-replayed image will be cleared.
                using (_measureServiceImpl._deleteAdornerBreaker.PauseProcessing())
                {
                    var nodes = this._sequences.ToList();

                    foreach (var node in nodes)
                    {
                        if (!node.Feature.IsReplayed || this._forceClearLevel > 0)
                        {
                            if (_measureServiceImpl._efwDependents.Count > 0 && _measureServiceImpl._efwDependents.Contains(node.Feature))
                            {
                                node.Feature.DetachGeometry();
                            }
                            else RemoveFeature(node.Feature);
                        }
                    }

                    this.UpdateIndex();
                }
            }

            /// <summary>
            /// Clears the replayed image and retains current.
            /// </summary>
            /// <remarks>
            /// This method is used while released.
            /// </remarks>
            internal void ClearAllRetainCurrent()
            {
                // The current item's feature is taken out of the sequence, after its geometry is
                // undone and its selected sub-items emptied, so ClearAll cannot remove it; it is
                // then put back at the end. Without a current TopItem nothing is cleared at all.
                using (_measureServiceImpl._deleteAdornerBreaker.PauseProcessing())
                {
                    var topItem = _measureServiceImpl.GetMeasureCurrentItem() as TopItem;
                    if (topItem == null)
                        return;

                    var currentFeature = topItem.AssociatedItem.Feature;
                    var currentNode = this._sequences.FirstOrDefault(x => x.Feature == currentFeature);
                    if (currentFeature != null && currentNode != null)
                    {
                        topItem.UnExecute(UnExecuteAction.GeometryOnly);
                        topItem.SortedSelectedItems.Clear();
                        this._sequences.Remove(currentNode);
                        this._sequenceManager.RemoveEntry(currentNode.Feature);
                    }

                    ClearAll();

                    if (currentNode != null)
                    {
                        _sequences.AddLast(currentNode);
                        _sequenceManager.AddEntry(currentNode.Feature);
                    }

                    this.UpdateIndex();
                }
            }

            /// <summary>
            /// Clears all geometries.
            /// </summary>
            /// <remarks>This method will remove all measurement geometires except current one. The model will retain, so the changing frame could not break.</remarks>
            internal void ClearAllGeometries()
            {
                // No feature leaves the tree or the sequence here: every feature, the current one
                // included, only loses its geometry, so values survive a frame change. Nothing
                // happens without a current TopItem.
                using (_measureServiceImpl._deleteAdornerBreaker.PauseProcessing())
                {
                    var topItem = _measureServiceImpl.GetMeasureCurrentItem() as TopItem;
                    if (topItem == null)
                        return;

                    var currentFeature = topItem.AssociatedItem.Feature;
                    var currentNode = this._sequences.FirstOrDefault(x => x.Feature == currentFeature);
                    if (currentFeature != null && currentNode != null)
                    {
                        topItem.UnExecute(UnExecuteAction.GeometryOnly);
                    }

                    var nodes = this._sequences.ToList();

                    foreach (var node in nodes)
                    {
                        node.Feature.DetachGeometry();
                    }
                }
            }

            /// <summary>
            /// Update fetus and measure index
            /// </summary>
            public void UpdateIndex()
            {
                // One counter, starting at 1, is passed by reference through every folder of every
                // fetus in order, so whatever value one folder advances it to carries into the
                // next folder instead of restarting.
                int fetusIndex = 1;
                foreach (var fetusItem in this)
                {
                    foreach (var item in fetusItem)
                    {
                        item.UpdateIndex(ref fetusIndex);
                    }
                }
            }

            /// <summary>
            /// Removes the measured feature.
            /// </summary>
            /// <param name="feature">The feature.</param>
            /// <param name="folderNodeKey">The key of the folder node that the feature belongs to.</param>
            /// <returns>true if the feature exactly removed this time, otherwise false.</returns>
            private bool RemoveFeature(MeasuredFeature feature, out string folderNodeKey)
            {
                // Returns false for null, for a feature not in the sequence, when its fetus node
                // is gone, or when its folder does not hold it. On success the feature's profile
                // line, geometry, sequence node and sequence manager entry are removed, empty
                // folder and fetus nodes are pruned, and the creator link is cut last.
                // folderNodeKey stays empty unless the fetus node was found.
                folderNodeKey = string.Empty;
                if (feature == null)
                {
                    return false;
                }

                var node = this._sequences.FirstOrDefault(x => x.Feature == feature);
                if (node == null)
                {
                    return false;
                }

                var fetusNode = TryGetFetusNode(node.FetusIndex);

                if (fetusNode == null)
                {
                    return false;
                }
                
                folderNodeKey = node.FolderKey;
                var folderNode = fetusNode.TryGetItem(folderNodeKey);

                if (folderNode != null && folderNode.Remove(feature))
                {
                    _measureServiceImpl.FlowVelocityProfile.RemoveProfileLine(feature);
                    feature.DetachGeometry();
                    this._sequences.Remove(node);
                    this._sequenceManager.RemoveEntry(feature);

                    if (folderNode.Count == 0)
                    {
                        fetusNode.Remove(folderNode);

                        if (fetusNode.Count == 0)
                        {
                            this.Remove(fetusNode);
                        }
                    }

                    feature.DetachCreator();

                    return true;
                }

                return false;
            }

            internal bool RemoveFeature(MeasuredFeature feature)
            {
                string folderNodeKey;
                return (RemoveFeature(feature, out folderNodeKey));
            }

            /// <summary>
            /// Like RemoveFeature, but also removes the feature from the current exam's scan node
            /// using the folder key that the removal reports. The scan node is not touched when the
            /// removal fails.
            /// </summary>
            internal void DeleteFeature(MeasuredFeature feature)
            {
                string folderNodeKey;
                if (RemoveFeature(feature, out folderNodeKey))
                {
                    var scanNode = _measureServiceImpl.GetScanNode();
                    if (scanNode != null)
                    {
                        scanNode.RemoveFeature(feature.FetusIndex, folderNodeKey, feature);
                    }
                }
            }

            public FetusNode TryGetFetusNode(int fetusIndex)
            {
                // Fetus nodes are keyed by the invariant-culture text of their index, so -1 is
                // looked up as "-1".
                return TryGetItem(fetusIndex.ToString(CultureInfo.InvariantCulture));
            }

            /// <summary>
            ///     Get the last feature, but must in the same folder
            /// </summary>
            /// <returns></returns>
            public MeasuredFeature GetLast(List<IMeasuredFeature> featureList)
            {
                // Returns the newest tracked feature that is in featureList, walking _sequences
                // from the end. An empty list, or one longer than the sequence, throws
                // ArgumentException, and finding no match throws InvalidOperationException.
                // Example: for a sequence A, B, C and the list {A, B}, the result is B.
                if (featureList.Count < 1 || _sequences.Count < featureList.Count)
                    throw new ArgumentException();

                var pass = 0;
                var node = _sequences.Last;
                // pass limits the walk to one visit per node, so node never steps past the first
                // element.
                while (pass++ < _sequences.Count)
                {
                    if (featureList.Contains(node.Value.Feature))
                        return node.Value.Feature;

                    node = node.Previous;
                }

                throw new InvalidOperationException();
            }

            /// <summary>
            /// Writes nothing when the tree is empty or while in Retain. Otherwise each fetus node
            /// and, if there are profile lines, the flow velocity profile go under a
            /// MeasuredResults root stamped with the serializer version. Errors are logged and
            /// rethrown to the caller.
            /// </summary>
            internal void Serialize(string fileName)
            {
                if (ChildNodes.Count <= 0)
                    return;

                if (_measureServiceImpl.State == MeasurementStatus.Retain)
                    return;

                try
                {
                    var document = new XmlDocument();
                    var rootElement = document.CreateElement("MeasuredResults");
                    rootElement.Attributes.Append(SerializeHelper.CreateAttribute(document, SerializeHelper.VersionKey, SerializeHelper.CurrentVersion.ToString(4)));
                    document.AppendChild(rootElement);

                    foreach (FetusNode node in ChildNodes)
                    {
                        if (node != null)
                        {
                            var element = node.Serialize(document);
                            if (element != null)
                            {
                                rootElement.AppendChild(element);
                            }
                        }
                    }

                    if (_measureServiceImpl.FlowVelocityProfile.ProfileLines.Count > 0)
                    {
                        var xml = _measureServiceImpl.FlowVelocityProfile.Serialize(document);
                        rootElement.AppendChild(xml);
                    }

                    // FileMode.Create overwrites an existing file, and WriteThrough asks the
                    // operating system to write through its cache.
                    using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 65536, FileOptions.WriteThrough))
                    {
                        document.Save(fs);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError(ex.Message);
                    throw;
                }
            }

            /// <summary>
            /// Adds results from the file beside a clip image, then appends every loaded feature to
            /// _sequences in tree order and replays each geometry on the visual area that
            /// adornerTree lists for its Guid. The adorner collections of the given areas stay
            /// locked during the load and are always unlocked afterwards. A missing file loads
            /// nothing, and any failure is logged rather than thrown, which can leave part of the
            /// file loaded.
            /// </summary>
            internal void Deserialize(string fileName, Dictionary<Guid, IVisualArea> adornerTree, IList<IVisualArea> visualAreas)
            {
                var locks = new List<IDisposable>();
                try
                {
                    if (visualAreas != null)
                    {
                        foreach (var vs in visualAreas)
                        {
                            locks.Add(vs.Adorners.LockOnCollectionChanged());
                        }
                    }

                    if (File.Exists(fileName))
                    {
                        var doc = new XmlDocument();
                        // A null resolver stops the loader from fetching external resources
                        // referenced by the file.
                        doc.XmlResolver = null;
                        doc.Load(fileName);
                        var root = doc.SelectSingleNode("MeasuredResults");
                        // The service's profile is replaced by the file's profile, or by a new
                        // empty one when the file has none.
                        FlowVelocityProfile profile = new FlowVelocityProfile();
                        if (root != null && root.HasChildNodes)
                        {
                            foreach (XmlElement node in root.ChildNodes)
                            {
                                var value = SerializeHelper.DeSerialize(this, node);
                                var fetusNode = value as FetusNode;
                                if (fetusNode != null)
                                {
                                    // Add replaces any fetus already present with the same index.
                                    Add(fetusNode);
                                }
                                else
                                {
                                    var fvp = (object)value as FlowVelocityProfile;
                                    if (fvp != null)
                                        profile = fvp;
                                }
                            }
                        }

                        this.UpdateIndex();

                        this._measureServiceImpl.FlowVelocityProfile.CopyFrom(profile);
                        foreach (var fetusNode in this)
                        {
                            foreach (var folderNode in fetusNode)
                            {
                                foreach (var measuredFeature in folderNode)
                                {
                                    // Loaded features use the folder node's name as their folder
                                    // key, which RemoveFeature later uses to find the folder.
                                    _sequences.AddLast(new MeasuredFeatureNode(fetusNode.FetusIndex, folderNode.Name, measuredFeature as MeasuredFeature));
                                    SynchMeasureFeatureAdorners(measuredFeature, adornerTree);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLineError("Failed reload MeasuredResults from {0} ex:{1}", fileName, e);
                }
                finally
                {
                    foreach (var vs in locks)
                    {
                        vs.Dispose();
                    }

                    locks.Clear();
                }
            }

            /// <summary>
            /// Recurses into child features, so nested geometries are replayed too. Features whose
            /// Guid is not in adornerTree are left as they are.
            /// </summary>
            private void SynchMeasureFeatureAdorners(IMeasuredFeature measuredFeature, Dictionary<Guid, IVisualArea> adornerTree)
            {
                if (measuredFeature != null && adornerTree != null)
                {
                    var geo = measuredFeature as GeometryFeature;
                    if (geo != null && adornerTree.ContainsKey(geo.Guid))
                    {
                        IVisualArea vs = adornerTree[geo.Guid];
                        geo.ReplayOnVisualArea(vs);
                    }

                    foreach (var child in measuredFeature.ChildFeatures)
                    {
                        SynchMeasureFeatureAdorners(child.Value, adornerTree);
                    }
                }
            }

            internal IDisposable CreateForceClearAllTranscation()
            {
                return new ForceClearAllTranscation(this);
            }
        }
    }
}
