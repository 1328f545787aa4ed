/*
 * Keeps a catalogue of body pattern images and manages the body pattern on each scan visual.
 * Categories and images are loaded once from the subfolders of a configured root folder. The
 * service places, rotates and moves the pattern on the active visual and keeps sequence manager
 * entries in step with the patterns placed on visuals. A small state machine (Idle, Running,
 * Pause) opens the body pattern window when it enters Running, and render-service pointer events
 * select a highlighted pattern and drag it as a fraction of its container. PostInitialize must run
 * before any event handler, because the handlers use the services it resolves. Imports copy files
 * in a task proxy under a wizard, then add the new entries on the main dispatcher.
 */
namespace Alsaren.Modules.BodyPatternModule
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    using Alsaren.DataManager.Infrastructure;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.CustomEventArgs;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Interfaces;
    using Alsaren.Infrastructure.UtilityService;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.Modes;
    using Alsaren.Models.Base.ParamMetas;
    using Alsaren.Models.Base.VisualAreas;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Modules.RenderModule;
    using Alsaren.Modules.RenderModule.CustomEventArgs;
    using Alsaren.Modules.SequenceModule;
    using Alsaren.Services.MessageService;

    using Timer = System.Timers.Timer;

    public class BodyPatternServiceImpl : IBodyPatternService, IPostInitialize
    {
        #region Nested type

        /// <summary>
        /// Carries one import job's input and output between MergeBodyPatternInfos, the worker
        /// OnImportBodyMarks and OnImportTaskFinished, travelling as the task proxy's Tag.
        /// </summary>
        private class TaskContext
        {
            #region Properties

            public string DestinationCategory { get; private set; }

            public IList<FileInfo> Source { get; private set; }

            /// <summary>
            /// The worker adds one entry for each file it actually copies. Missing sources, files
            /// already at the destination and failed copies are skipped, so this list can be
            /// shorter than Source.
            /// </summary>
            public IList<BodyPatternInfo> ImportedBodyMarks { get; private set; }

            #endregion

            #region Constructors and destructor

            public TaskContext(string category, IList<FileInfo> source)
            {
                DestinationCategory = category;
                Source = source;
                // source.Count needs a non-null list; MergeBodyPatternInfos only builds a context
                // after IsValidCategoryAndBodyPatterns has rejected null or empty lists.
                ImportedBodyMarks = new List<BodyPatternInfo>(source.Count);
            }

            #endregion
        }

        #endregion

        #region Fields

        /// <summary>
        /// Absolute folder whose subfolders are the categories; GetBodyPatternImage resolves
        /// pattern names against it.
        /// </summary>
        private readonly string _rootPath;

        private readonly string _userDefinedPath;

        /// <summary>
        /// Kept so the wizard's Abort button handler can cancel the import that is running.
        /// </summary>
        private TaskProxy _importBodyPatternTask;

        /// <summary>
        /// Degrees added per rotation step in Rotate; it stays 10 unless the setting parses as an
        /// integer.
        /// </summary>
        private readonly int _annotationStepAngle = 10;

        /// <summary>
        /// Matched against FileInfo.Extension with Enumerable.Contains, which uses default string
        /// equality, so the match is case-sensitive: ".PNG" does not match ".png".
        /// </summary>
        private readonly string[] _bodyMarkFileExtesions;

        private IUiService _uiService;

        private IScanImage _scanImage;

        private ISequenceManager _sequenceManager;

        private ScreenBodyPattern _highlightedBodyPattern;

        /// <summary>
        /// True only while the top UI is the touch panel root or the body pattern window, as set by
        /// OnUiServiceTopUiChanged.
        /// </summary>
        private bool _canHighlightBodyPattern;

        /// <summary>
        /// Built in the constructor with OnBodyMarkCollectionChanged as its callback, so every
        /// change is re-raised as BodyPatternsChanged.
        /// </summary>
        private readonly NotificationList<BodyPatternInfo> _bodyMarks;

        /// <summary>
        /// Null until the first folder scan in VerifyCachedCategories; this class never rebuilds it
        /// after that.
        /// </summary>
        private NotificationList<string> _categories;

        private BaseState _state = BodyPatternStates.Idle;

        /// <summary>
        /// Holds the live visual's tissue when it implements IThreeD; assign it through ThreeD so
        /// the FourDStateChanged subscription follows the value.
        /// </summary>
        private IThreeD _threeD;
        #endregion

        #region Events

        public event EventHandler CanHighlightBodyPatternChanged;

        protected virtual void OnCanHightlightBodyPatternChanged()
        {
            EventHandler handler = CanHighlightBodyPatternChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler HighlightedBodyPatternChanged;

        protected virtual void OnHighlightedBodyPatternChanged()
        {
            EventHandler handler = HighlightedBodyPatternChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler<CollectionChangedArgs<BodyPatternInfo>> BodyPatternsChanged;

        public event EventHandler<NotifyEventArgs<BaseState>> StateChanged;

        private void OnStateChanged(BaseState oldState)
        {
            EventHandler<NotifyEventArgs<BaseState>> handler = StateChanged;

            if (handler != null)
            {
                handler(this, new NotifyEventArgs<BaseState>(oldState));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Turning this off clears HighlightedBodyPattern before the change event fires, so
        /// listeners never see a highlight while highlighting is disallowed.
        /// </summary>
        public bool CanHighlightBodyPattern
        {
            get
            {
                return _canHighlightBodyPattern;
            }

            private set
            {
                if (_canHighlightBodyPattern != value)
                {
                    _canHighlightBodyPattern = value;

                    if (!_canHighlightBodyPattern)
                    {
                        HighlightedBodyPattern = null;
                    }
                    OnCanHightlightBodyPatternChanged();
                }
            }
        }

        /// <summary>
        /// Moves the AdornersChanged subscription from the old visual to the new one, so only the
        /// highlighted visual's adorner changes are watched. The check is by reference, so a new
        /// ScreenBodyPattern for the same visual still counts as a change and raises the event.
        /// </summary>
        public ScreenBodyPattern HighlightedBodyPattern
        {
            get
            {
                return _highlightedBodyPattern;
            }

            set
            {
                if (!ReferenceEquals(_highlightedBodyPattern, value))
                {
                    if (_highlightedBodyPattern != null)
                    {
                        _highlightedBodyPattern.Visual.AdornersChanged -= VisualOnAdornersChanged;
                    }

                    _highlightedBodyPattern = value;

                    if (_highlightedBodyPattern != null)
                    {
                        _highlightedBodyPattern.Visual.AdornersChanged += VisualOnAdornersChanged;
                    }

                    OnHighlightedBodyPatternChanged();
                }
            }
        }

        public bool ShowCursor { get; set; }

        /// <summary>
        /// The first read scans the root folder, which also fills BodyMarks.
        /// </summary>
        public IReadableList<string> Categories
        {
            get
            {
                if (_categories == null)
                {
                    VerifyCachedCategories();
                }
                return _categories;
            }
        }

        public IReadableList<BodyPatternInfo> BodyMarks
        {
            get
            {
                return _bodyMarks;
            }
        }

        public BaseState State
        {
            get
            {
                return _state;
            }
        }

        /// <summary>
        /// Setting true requests Running and false requests Idle; ForceChangeState may refuse. For
        /// example, false while paused is ignored, because Idle is only reached from Running.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return State == BodyPatternStates.Running;
            }

            set
            {
                if (IsRunning != value)
                {
                    BaseState state = value ? BodyPatternStates.Running : BodyPatternStates.Idle;
                    ForceChangeState(state);
                }
            }
        }

        private IThreeD ThreeD
        {
            get
            {
                return _threeD;
            }
            set
            {
                if (!ReferenceEquals(_threeD, value))
                {
                    if (_threeD != null)
                    {
                        _threeD.FourDStateChanged -= OnThreeDFourDStateChanged;
                    }

                    _threeD = value;

                    if (_threeD != null)
                    {
                        _threeD.FourDStateChanged += OnThreeDFourDStateChanged;
                    }
                }
            }
        }
        #endregion

        #region Constructors and destructor

        /// <summary>
        /// Reads the extension list from settings as an EnumMeta and keeps the three built-in
        /// extensions when the result is not an EnumMeta or has no values.
        /// </summary>
        public BodyPatternServiceImpl()
        {
            _bodyMarks = new NotificationList<BodyPatternInfo>(OnBodyMarkCollectionChanged);

            _rootPath = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "BodyPatternFolder", "..\\etc\\BodyPatterns"));

            var section = ParamMetaSection.CreateMeta(ResourceManager.AppSettings("BodyPattern", "FileExtesions", "[\".bmp\" \".png\" \".jpg\"]"), null) as EnumMeta;

            _bodyMarkFileExtesions = new[] { ".bmp", ".png", ".jpg" };

            if (section != null && section.Values.Length > 0)
            {
                _bodyMarkFileExtesions = section.Values.ToArray();
            }

            int value;

            // If the setting is not an integer, the initializer's 10 is kept.
            if (int.TryParse(ResourceManager.AppSettings("TrackBallAndKeyboard", "AnnotationRotateStepAngle", "10"), out value))
            {
                _annotationStepAngle = value;
            }
        }

        #endregion

        #region Functions


        /// <summary>
        /// Reacts only when a BodyPattern adorner is added or removed. The handler is attached only
        /// while a highlight exists, so _highlightedBodyPattern is non-null here. If the visual has
        /// lost its pattern the highlight is dropped; otherwise listeners are told it changed.
        /// </summary>
        private void VisualOnAdornersChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            if (e.AddedItems.Any(x => x is BodyPattern) || e.RemovedItems.Any(x => x is BodyPattern))
            {
                if (_highlightedBodyPattern.Visual.BodyPattern == null)
                {
                    HighlightedBodyPattern = null;
                }
                else
                {
                    OnHighlightedBodyPatternChanged();
                }
            }
        }

        /// <summary>
        /// Resolves the sequence manager, UI service, scan image and render service and subscribes
        /// to them; the handlers below depend on these fields.
        /// </summary>
        void IPostInitialize.PostInitialize()
        {
            _sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();

            _sequenceManager.DeleteLastEntryRequest += SequenceManagerOnDeleteLastEntryRequest;

            _sequenceManager.ClearEntries += SequenceManagerOnClearEntries;

            _uiService = ServiceManager.Instance.GetService<IUiService>();

            _uiService.TopUiChanged += OnUiServiceTopUiChanged;

            _scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;

            _scanImage.ActiveVisualChanged += ScanImageOnActiveVisualChanged;

            _scanImage.LiveVisual.WorkingModesChanged += OnLiveVisualWorkingModesChanged;

            _scanImage.ImageAreaContentChanged += ScanImageOnImageAreaContentChanged;

            ServiceManager.Instance.GetService<IRenderService>().PositionChanged += OnRenderServicePositionChanged;
        }

        /// <summary>
        /// Each time the 4D state changes while the 3D mode is no longer in pre-3D, the live
        /// visual's pattern loses any location the user dragged it to.
        /// </summary>
        private void OnThreeDFourDStateChanged(object sender, EventArgs e)
        {
            if (!_threeD.InPre3D)
            {
                BodyPattern currentBP = _scanImage.LiveVisual.BodyPattern;

                if (currentBP != null)
                {
                    currentBP.CustomizedLocation = BodyPattern.InvalidLocation; // to reset customized position
                }
            }
        }

        /// <summary>
        /// Re-evaluated on every working mode change; ThreeD becomes null when the tissue is not
        /// IThreeD, which detaches the old handler.
        /// </summary>
        private void OnLiveVisualWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            ThreeD = _scanImage.LiveVisual.Tissue as IThreeD;
        }

        /// <summary>
        /// A highlight is only kept while it belongs to the active visual.
        /// </summary>
        private void ScanImageOnActiveVisualChanged(object sender, EventArgs e)
        {
            if (HighlightedBodyPattern != null && !ReferenceEquals(HighlightedBodyPattern.Visual, _scanImage.ActiveVisual))
            {
                HighlightedBodyPattern = null;
            }
        }

        /// <summary>
        /// The view model name matches the window created in ForceChangeState when entering
        /// Running.
        /// </summary>
        private void OnUiServiceTopUiChanged(object sender, EventArgs e)
        {
            bool isBpWindowOpend = _uiService.Top != null && _uiService.Top.ViewModel != null && _uiService.Top.ViewModel.Name == "BodyPatternWindow";

            if (ReferenceEquals(_uiService.Top, _uiService.TouchPanelRoot) || isBpWindowOpend)
            {
                CanHighlightBodyPattern = true;
            }
            else
            {
                CanHighlightBodyPattern = false;
            }
        }

        /// <summary>
        /// With ShowCursor off, this only clears the highlight on Exited. With a highlight, a Move
        /// inside the pattern over its own visual's primary tissue or flow area drags the pattern,
        /// and an Exited with the left button pressed outside the pattern drops it. Without a
        /// highlight, an Exited with the left button pressed on an active visual that has a pattern
        /// selects that pattern.
        /// </summary>
        private void OnRenderServicePositionChanged(object sender, VisualAreaEventArgs e)
        {
            PointInfo pointInfo = e.PointInfo;
            if (pointInfo == null)
            {
                return;
            }

            if (!ShowCursor)
            {
                if (pointInfo.Action == PointAction.Exited && HighlightedBodyPattern != null)
                {
                    HighlightedBodyPattern = null;
                }

                return;
            }

            if (!CanHighlightBodyPattern)
            {
                return;
            }

            if (HighlightedBodyPattern != null)
            {
                if (pointInfo.VisualArea != null)
                {
                    if (pointInfo.VisualArea.OriginalVisual == HighlightedBodyPattern.Visual)
                    {
                        if (pointInfo.Action == PointAction.Move)
                        {
                            if (HighlightedBodyPattern.Visual.PrimaryTissueArea.IsVisible)
                            {
                                TissueArea tissueArea = HighlightedBodyPattern.Visual.PrimaryTissueArea;

                                if ((tissueArea == pointInfo.VisualArea || tissueArea.FlowArea == pointInfo.VisualArea) && IsHighlightedBodyPatternContains(pointInfo.VisualArea, pointInfo.LogicPoint))
                                {
                                    IMode tissue = pointInfo.VisualArea.OriginalVisual.Tissue;

                                    float xFlip = tissue.GetParameterValue(RecordParams.ImagingParams_OrientationFlipHorizontal);
                                    float yFlip = tissue.GetParameterValue(RecordParams.ImagingParams_OrientationFlipVertical);
                                    double newPositionY = pointInfo.LogicPoint.Y;

                                    // A vertical flip mirrors Y inside the container. Example: Top
                                    // 100, Height 400, Y 150 gives 350 (yPercent 0.875) when
                                    // flipped and 50 (0.125) when not.
                                    if (yFlip != 0)
                                    {
                                        newPositionY = pointInfo.ContainerBound.Top + pointInfo.ContainerBound.Height - newPositionY;
                                    }
                                    else
                                    {
                                        newPositionY -= pointInfo.ContainerBound.Top;
                                    }

                                    // A horizontal flip negates X before the container's left edge
                                    // is subtracted.
                                    int directValue = xFlip == 0 ? 1 : -1;

                                    // Unflipped example: Left 100, Width 400, X 300 gives (300 -
                                    // 100) / 400 = 0.5.
                                    double xPercent = (pointInfo.LogicPoint.X * directValue - pointInfo.ContainerBound.Left) / pointInfo.ContainerBound.Width;
                                    double yPercent = newPositionY / pointInfo.ContainerBound.Height;

                                    // The location is stored as fractions of the container bound,
                                    // not in pixels.
                                    HighlightedBodyPattern.BodyPattern.CustomizedLocation = new Point(xPercent, yPercent);

                                    return;
                                }
                            }
                        }
                        else if (pointInfo.Action == PointAction.Exited)
                        {
                            if (Mouse.LeftButton == MouseButtonState.Pressed && !IsHighlightedBodyPatternContains(pointInfo.VisualArea, pointInfo.LogicPoint))
                            {
                                HighlightedBodyPattern = null;

                                return;
                            }
                        }
                    }
                }

                // While a highlight exists, the method never reaches the selection code below, so
                // another pattern can be picked only after this highlight is cleared.
                return;
            }

            if (pointInfo.Action == PointAction.Exited)
            {
                if (Mouse.LeftButton == MouseButtonState.Pressed && pointInfo.VisualArea != null)
                {
                    if (pointInfo.VisualArea.OriginalVisual.Active)
                    {
                        if (pointInfo.VisualArea.OriginalVisual.BodyPattern != null)
                        {
                            // Assigned first because IsHighlightedBodyPatternContains reads
                            // HighlightedBodyPattern; a miss resets it, which raises
                            // HighlightedBodyPatternChanged twice.
                            HighlightedBodyPattern = new ScreenBodyPattern(pointInfo.VisualArea.OriginalVisual);

                            if (!IsHighlightedBodyPatternContains(pointInfo.VisualArea, pointInfo.LogicPoint))
                            {
                                HighlightedBodyPattern = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tests in screen coordinates. The control's top-left and bottom-right corners are mapped
        /// with PointToScreen to form a rect, and the render service converts the logical point.
        /// Returns false when highlighting is off, nothing is highlighted or the highlight is not
        /// valid.
        /// </summary>
        private bool IsHighlightedBodyPatternContains(IVisualArea visualArea, Point logicalPoint)
        {
            if (CanHighlightBodyPattern && HighlightedBodyPattern != null && HighlightedBodyPattern.IsValid())
            {
                FrameworkElement bodyPatternControl = HighlightedBodyPattern.MainMonitorBodyPatternControl;

                Point bodyPatternMin = bodyPatternControl.PointToScreen(new Point());

                Point bodyPatternMax = bodyPatternControl.PointToScreen(new Point(bodyPatternControl.ActualWidth, bodyPatternControl.ActualHeight));

                Rect bodyPatternScreenRect = new Rect(bodyPatternMin, bodyPatternMax);

                Point positionOnScreen = ServiceManager.Instance.GetService<IRenderService>().ConvertToScreenPosition(visualArea, logicalPoint);

                if (bodyPatternScreenRect.Contains(positionOnScreen))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ForceChangeState only accepts Pause from Running.
        /// </summary>
        public void Pause()
        {
            ForceChangeState(BodyPatternStates.Pause);
        }

        public void Resume()
        {
            if (State == BodyPatternStates.Pause)
            {
                ForceChangeState(BodyPatternStates.Running);
            }
        }

        /// <summary>
        /// Nothing is shown if CreateWindow returns null.
        /// </summary>
        public void EnterImportView(string targetCategory)
        {
            IUiService uiService = ServiceManager.Instance.GetService<IUiService>();

            IWindow window = uiService.CreateWindow("ImportBodyPatternControl", targetCategory);

            if (window != null)
            {
                uiService.ShowUi(window);
            }
        }

        /// <summary>
        /// Idle is reached only from Running, Running only from Idle or Pause, and Pause only from
        /// Running. A refused request leaves the state unchanged and raises no event. Any other
        /// requested state is applied without checks.
        /// </summary>
        private void ForceChangeState(BaseState newState)
        {
            if (newState != State)
            {
                BaseState oldState = State;

                bool wasBodyPatternWindow = (oldState == BodyPatternStates.Running || oldState == BodyPatternStates.Pause);

                if (newState == BodyPatternStates.Idle)
                {
                    if (oldState != BodyPatternStates.Running)
                    {
                        newState = oldState;
                    }
                }
                else if (newState == BodyPatternStates.Running)
                {
                    if (oldState != BodyPatternStates.Idle && oldState != BodyPatternStates.Pause)
                    {
                        newState = oldState;

                        Logger.WriteLineError("Can't recall enter bodypattern view while it is open:{0}", oldState);
                    }
                }
                else if (newState == BodyPatternStates.Pause)
                {
                    if (oldState != BodyPatternStates.Running)
                    {
                        newState = oldState;
                    }
                }

                // Refused transition: nothing changes and StateChanged is not raised.
                if (newState == oldState)
                {
                    return;
                }

                _state = newState;

                bool isBodyPatternWindow = (newState == BodyPatternStates.Running || newState == BodyPatternStates.Pause || oldState == BodyPatternStates.Pause);

                // This runs on entry from Idle and also on resume from Pause, so resuming creates
                // and shows a new body pattern window.
                if (oldState != BodyPatternStates.Running && newState == BodyPatternStates.Running)
                {
                    // Makes sure categories and body marks are loaded before the window shows
                    // them.
                    VerifyCachedCategories();

                    IUiService uiService = ServiceManager.Instance.GetService<IUiService>();

                    IWindow window = uiService.CreateWindow("BodyPatternWindow", null);

                    uiService.ShowUi(window);
                }

                // Among the checked states this holds only for Running to Idle, so that transition
                // clears the highlight.
                if (!isBodyPatternWindow && wasBodyPatternWindow)
                {
                    HighlightedBodyPattern = null;
                }

                OnStateChanged(oldState);
            }
        }

        /// <summary>
        /// Runs once. Each subfolder of the root whose name does not contain "svn" becomes a
        /// category, even if it is empty. Each of its files with a listed extension becomes a
        /// BodyPatternInfo. The additions run inside _bodyMarks.LockOnCollectionChanged().
        /// </summary>
        private void VerifyCachedCategories()
        {
            if (_categories == null)
            {
                _categories = new NotificationList<string>();

                using (_bodyMarks.LockOnCollectionChanged())
                {
                    var sourceParent = new DirectoryInfo(_rootPath);

                    foreach (DirectoryInfo subFolder in sourceParent.GetDirectories())
                    {
                        if (subFolder.Name.Contains("svn") == false)
                        {
                            FileInfo[] subFiles = subFolder.GetFiles();

                            foreach (FileInfo subFile in subFiles)
                            {
                                if (_bodyMarkFileExtesions.Contains(subFile.Extension))
                                {
                                    // Example: "Heart.png" in folder "Cardiac" gives name "Heart",
                                    // category "Cardiac" and path "Cardiac\Heart.png", relative to
                                    // _rootPath. The extension match guarantees the name has a
                                    // dot.
                                    var bodyMarkInfo = new BodyPatternInfo(subFile.Name.Remove(subFile.Name.LastIndexOf('.')), subFolder.Name, Path.Combine(subFolder.Name, subFile.Name));
                                    _bodyMarks.Add(bodyMarkInfo);
                                }
                            }

                            _categories.Add(subFolder.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each newly filled image region, a non-replayed pattern is moved to the end of the
        /// sequence entries by removing it and then adding it.
        /// </summary>
        private void ScanImageOnImageAreaContentChanged(object sender, CollectionChangedArgs<ReferenceAreaEnum> e)
        {
            foreach (ReferenceAreaEnum imageRegion in e.AddedItems)
            {
                BodyPattern bodyPattern = _scanImage.CurrentVisuals[imageRegion].BodyPattern;

                if (bodyPattern != null && !bodyPattern.IsReplayed)
                {
                    if (_sequenceManager.Entries.Contains(bodyPattern))
                    {
                        _sequenceManager.RemoveEntry(bodyPattern);
                    }

                    _sequenceManager.AddEntry(bodyPattern);
                }
            }
        }

        private void SequenceManagerOnClearEntries(object sender, EventArgs e)
        {
            // Copied into a list first so the entries are fixed before any adorners are removed.
            var bodyPatterns = _sequenceManager.Entries.OfType<BodyPattern>().ToList();

            if (bodyPatterns.Count > 0)
            {
                foreach (IVisual visual in _scanImage.CurrentVisuals.Values)
                {
                    // Scans from the end so RemoveAt does not shift the items still to be checked;
                    // the break removes at most one matching pattern per visual.
                    for (var i = visual.Adorners.Count - 1; i >= 0; i--)
                    {
                        var body = visual.Adorners[i] as BodyPattern;

                        if (body != null && bodyPatterns.Contains(body))
                        {
                            visual.Adorners.RemoveAt(i);

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the entry's adorner from the first current visual that holds it.
        /// </summary>
        private void SequenceManagerOnDeleteLastEntryRequest(object sender, CancelNotifyEventArgs<IAdornerEntry> e)
        {
            var entry = e.Instance as BodyPattern;

            if (entry != null)
            {
                foreach (IVisual visual in _scanImage.CurrentVisuals.Values)
                {
                    if (visual.Adorners.Remove(entry))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// OnLoad reads the file during EndInit, and Freeze makes the image read-only and usable
        /// across threads. If bodyPatternName is rooted, Path.Combine returns it unchanged, so
        /// absolute paths work as well as names relative to the root.
        /// </summary>
        public ImageSource GetBodyPatternImage(string bodyPatternName)
        {
            BitmapImage bodyMarkImage = new BitmapImage();

            bodyMarkImage.BeginInit();
            bodyMarkImage.CacheOption = BitmapCacheOption.OnLoad;

            bodyMarkImage.UriSource = new Uri(Path.Combine(_rootPath, bodyPatternName), UriKind.Absolute);
            bodyMarkImage.EndInit();
            bodyMarkImage.Freeze();

            return bodyMarkImage;
        }

        /// <summary>
        /// Offsets are divided by 100; for example, xOffset 5 adds 0.05 to MarkX.
        /// </summary>
        public void MoveMark(double xOffset, double yOffset)
        {
            if (CanHighlightBodyPattern && HighlightedBodyPattern != null && HighlightedBodyPattern.BodyPattern != null)
            {
                HighlightedBodyPattern.BodyPattern.MarkX += xOffset / 100;
                HighlightedBodyPattern.BodyPattern.MarkY += yOffset / 100;
            }
        }

        /// <summary>
        /// Acts on the active visual's pattern. A value of 0 turns it by 180 degrees; otherwise
        /// value steps of _annotationStepAngle are added, so -2 with a step of 10 subtracts 20.
        /// Non-replayed patterns are reported as edited. Returns whether the active visual had a
        /// pattern.
        /// </summary>
        public bool Rotate(double value)
        {
            var bodyPattern = _scanImage.ActiveVisual.BodyPattern;

            if (bodyPattern != null)
            {
                if (value == 0)
                {
                    bodyPattern.MarkAngle += 180;
                }
                else
                {
                    bodyPattern.MarkAngle += value * _annotationStepAngle;
                }

                if (!bodyPattern.IsReplayed)
                {
                    _sequenceManager.EditEntry(bodyPattern);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Special replay visuals are left untouched. A pattern with the same image path, name and
        /// category is a no-op, so the sequence is not churned. Otherwise the old entry leaves the
        /// sequence before it is replaced, and null clears the pattern.
        /// </summary>
        public void SetActiveImageBodyPattern(BodyPatternInfo bodyPattern)
        {
            if (_scanImage.ActiveVisual is ISpecialReplayVisual)
            {
                return;
            }

            BodyPattern existedBodyPattern = _scanImage.ActiveVisual.BodyPattern;

            if (existedBodyPattern != null)
            {
                if (bodyPattern != null && string.Equals(existedBodyPattern.ImagePath, bodyPattern.ImagePath) && string.Equals(existedBodyPattern.Name, bodyPattern.Name) && string.Equals(existedBodyPattern.Category, bodyPattern.Category))
                {
                    return;
                }

                _sequenceManager.RemoveEntry(existedBodyPattern);
            }

            if (bodyPattern == null)
            {
                _scanImage.ActiveVisual.BodyPattern = null;
            }
            else
            {
                var newBodyPattern = new BodyPattern(bodyPattern.ImagePath, bodyPattern.Name, bodyPattern.Category);
                _scanImage.ActiveVisual.BodyPattern = newBodyPattern;

                // The new pattern is highlighted only when nothing else is highlighted.
                if (HighlightedBodyPattern == null)
                {
                    HighlightedBodyPattern = new ScreenBodyPattern(_scanImage.ActiveVisual);
                }

                _sequenceManager.AddEntry(newBodyPattern);
            }
        }

        /// <summary>
        /// Lists only the top level of the folder, filtered by extension; a null folder gives an
        /// empty list.
        /// </summary>
        public List<FileInfo> LoadBodyPatternImageFilesFromDirectory(DirectoryInfo sourcePath)
        {
            var result = new List<FileInfo>();

            if (sourcePath != null)
            {
                FileInfo[] files = sourcePath.GetFiles();

                foreach (var file in files)
                {
                    if (_bodyMarkFileExtesions.Contains(file.Extension))
                    {
                        result.Add(file);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// After validation, the wizard receives an action that starts the import task and stores
        /// it in _importBodyPatternTask, so its Abort button can cancel the task.
        /// </summary>
        public void MergeBodyPatternInfos(string category, IList<FileInfo> bodyPatterns)
        {
            if (IsValidCategoryAndBodyPatterns(category, bodyPatterns))
            {
                IWizardManager wizardMan = ServiceManager.Instance.GetService<IWizardManager>();

                ITaskManager taskManager = ServiceManager.Instance.GetService<ITaskManager>();

                Action action = () =>
                {
                    _importBodyPatternTask = taskManager.StartNewTaskProxy("ImportBodyPatterns", OnImportBodyMarks, OnImportTaskFinished, new TaskContext(category, bodyPatterns));
                };

                wizardMan.Startup("BodyPattern.ImportTitle", "BodyPattern.ImportingMessage", action, 0, new WizardButton(WizardButtonEnum.Abort, OnImportBodyMarksCanceled));
            }
        }

        /// <summary>
        /// Reports progress before each file, with its name, and again after it. With 4 files,
        /// progress reaches 50 after the second file. Missing sources and files already at the
        /// destination are skipped without overwriting.
        /// </summary>
        private void OnImportBodyMarks(TaskProxy taskProxy)
        {
            var context = (TaskContext)taskProxy.Tag;

            IList<FileInfo> bodyMarkFiles = context.Source;

            string categoryDestination = context.DestinationCategory;

            // Doubles keep the division from truncating; sourceCount is non-zero because empty
            // lists fail validation.
            double index = 0;
            double sourceCount = bodyMarkFiles.Count;

            string importMessage = TranslateHelper.Translate("BodyPattern.ImportingMessage", true);

            foreach (FileInfo bodyMarkFile in bodyMarkFiles)
            {
                UpdateProgressPercentage((int)(index / sourceCount * 100), string.Format("{0}: {1}.", importMessage, bodyMarkFile.Name));

                if (bodyMarkFile.Exists)
                {
                    string destFileName = Path.Combine(_rootPath, categoryDestination, bodyMarkFile.Name);

                    if (!File.Exists(destFileName))
                    {
                        try
                        {
                            AlsarenIO.CopyFile(bodyMarkFile.FullName, destFileName);

                            // Stores the absolute destination path, unlike the root-relative paths
                            // built by VerifyCachedCategories.
                            var bodyMark = new BodyPatternInfo(Path.GetFileNameWithoutExtension(destFileName), categoryDestination, destFileName);

                            context.ImportedBodyMarks.Add(bodyMark);
                        }
                        catch (Exception ex)
                        {
                            // A failed copy is logged and the loop moves on to the next file.
                            Logger.WriteLineError("Failed copy bodypattern:{0} to category:{1}, error:{2}", bodyMarkFile, categoryDestination, ex.Message);
                        }
                    }
                }

                UpdateProgressPercentage((int)(++index / sourceCount * 100));
            }

            UpdateProgressPercentage(100);
        }

        private void OnImportBodyMarksCanceled()
        {
            if (_importBodyPatternTask != null)
            {
                _importBodyPatternTask.Cancel();
            }
        }

        /// <summary>
        /// Closes the wizard with a message. On cancel or fault, the inner exception's message is
        /// used when there is one, and the second argument is false only for a fault. Marks copied
        /// before a cancel or fault are still added.
        /// </summary>
        private void OnImportTaskFinished(TaskProxy taskProxy)
        {
            IWizardManager wizardMan = ServiceManager.Instance.GetService<IWizardManager>();

            using (wizardMan.ClosingWizard())
            {
                if (taskProxy.IsCanceled || taskProxy.IsFaulted)
                {
                    string message = "OperationCancelledMessagePrefix";

                    if (taskProxy.Task.Exception != null)
                    {
                        message = taskProxy.Task.Exception.Message;

                        Exception ex = taskProxy.Task.Exception.InnerException;
                        if (ex != null)
                        {
                            message = ex.Message;
                        }

                        Logger.WriteLineError("{0}", taskProxy.Task.Exception);
                    }

                    wizardMan.Close(message, !taskProxy.IsFaulted);
                }
                else
                {
                    wizardMan.Close("OperationCompletedMessagePrefix", true);
                }

                // CommitLiveIF is attempted only when an IHostManager service exists.
                if (ServiceManager.Instance.GetService<IHostManager>() != null)
                {
                    IHormManager hormManager = ServiceManager.Instance.GetService<IHormManager>();
                    if (hormManager != null)
                    {
                        hormManager.CommitLiveIF();
                    }
                }
                else
                {
                    Logger.WriteLineError("There is no restart command {0}.", "CommitLive.bat");
                }

                IList<BodyPatternInfo> importedBodyMarks = ((TaskContext)taskProxy.Tag).ImportedBodyMarks;

                if (importedBodyMarks != null && importedBodyMarks.Count > 0)
                {
                    // Queued to the main dispatcher at Background priority, so the list and its
                    // BodyPatternsChanged handlers run on that dispatcher's thread.
                    ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, new Action<IList<BodyPatternInfo>>(OnAddBodyMarks), importedBodyMarks);
                }
            }
        }

        /// <summary>
        /// Entries that Contains already finds in _bodyMarks are skipped, so repeating an import
        /// does not duplicate them.
        /// </summary>
        private void OnAddBodyMarks(IList<BodyPatternInfo> importedBodyMarks)
        {
            using (_bodyMarks.LockOnCollectionChanged())
            {
                foreach (BodyPatternInfo bodyMark in importedBodyMarks)
                {
                    if (!_bodyMarks.Contains(bodyMark))
                    {
                        _bodyMarks.Add(bodyMark);
                    }
                }
            }
        }

        /// <summary>
        /// With a message, UpdateProgress is called twice: once with the text and once with the
        /// percentage.
        /// </summary>
        private void UpdateProgressPercentage(int progressPercentage, string message = "")
        {
            IWizardManager wizardMan = ServiceManager.Instance.GetService<IWizardManager>();

            if (!string.IsNullOrEmpty(message))
            {
                wizardMan.UpdateProgress(message + "\r\n", progressPercentage);
            }

            wizardMan.UpdateProgress(progressPercentage);
        }

        private void OnBodyMarkCollectionChanged(object sender, CollectionChangedArgs<BodyPatternInfo> e)
        {
            EventHandler<CollectionChangedArgs<BodyPatternInfo>> handler = BodyPatternsChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Reading Categories may trigger the first folder scan. A null or empty list, an unknown
        /// category or a missing category folder shows a warning and returns false.
        /// </summary>
        private bool IsValidCategoryAndBodyPatterns(string category, IList<FileInfo> bodyPatterns)
        {
            string categoryPath = Path.Combine(_rootPath, category);

            if (bodyPatterns == null || bodyPatterns.Count == 0 || !Categories.Contains(category) || !Directory.Exists(categoryPath))
            {
                ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox("Warning", "BodyPattern.InvalidImportInfo", MessageBoxButtonEnum.Ok);
                return false;
            }

            return true;
        }
        #endregion
    }
}
