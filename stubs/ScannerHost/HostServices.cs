// Stand-ins for the services of the scanner program that 003 calls (not in the repository): the
// running exam, system settings, paths, render layer, clipboard and windows, kept in memory.
using System;
using System.IO;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.RenderModule.CustomEventArgs;
using Alsaren.Services.SystemServices;

namespace ScannerHost
{
    /// <summary>
    /// The exam being performed: one exam, opened on first use.
    /// </summary>
    public class HostRunningExam : IRunningExam
    {
        /// <summary>Raised when another exam became current.</summary>
        public event EventHandler CurrentExamChanged;

        /// <summary>The current exam.</summary>
        public ExamInfo CurrentExam { get; private set; }

        /// <summary>Opens an exam dated now when none is open.</summary>
        public void EnsureCurrentExamAvailable()
        {
            if (CurrentExam == null)
            {
                Start(new ExamInfo(DateTime.Now));
            }
        }

        /// <summary>Makes <paramref name="exam"/> the current exam.</summary>
        public void Start(ExamInfo exam)
        {
            CurrentExam = exam;
            CurrentExamChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The system settings 003 reads, with their factory values.
    /// </summary>
    public class HostSystemSettings : ISystemSettingManager
    {
        private readonly string _userFolder;

        /// <summary>Makes the settings; user folders go under <paramref name="userFolder"/>.</summary>
        public HostSystemSettings(string userFolder)
        {
            _userFolder = userFolder;
            foreach (var text in new[] { "Language=en-US", "Dateformat=yyyy-MM-dd", "EFW_Table=Hadlock", "EFWUnit=g",
                "GADisplayFormat=WeekDay", "LengthTypeUnit=cm", "HighFrequencyProbeLengthUnit=mm",
                "HoldResultUnFreezed=Clear", "AutoSnapDistance=5", "WorkSheetStatistic=Average" })
            {
                var pair = text.Split('=');
                Add(new StringParameter(new StringMeta(pair[0])) { Value = pair[1] });
            }
            foreach (var name in new[] { "ShowGaAfterMeasure", "ShowEDDAfterMeasure", "ShowPercentileAfterMeasure",
                "AutoEFWCalculator", "ShowBriefAnnotation", "ShowArrowCursor" })
            {
                Add(new BoolParameter(new BoolMeta(name)) { Value = true });
            }
            foreach (var name in new[] { "AddOneWeekToEddCalc", "HoldMeasureLine", "ParamsPresetMode", "CommentsRetainAfterUnfreeze" })
            {
                Add(new BoolParameter(new BoolMeta(name)));
            }
            Add(new FloatParameter(new ParameterMeta("DecimalPlaces"), new float[] { 0, 1, 2, 3 }) { Value = 2 });
            // The GA table each OB item is looked up in (the shipped OBTables\GA\<item>\Hadlock.xml).
            foreach (var item in new[] { "BPD", "HC", "AC", "FL" })
            {
                Add(new StringParameter(new StringMeta(item, "GATableForSpecificItem")) { Value = "Hadlock" });
            }
        }

        /// <summary>The settings.</summary>
        public INamedList<ParameterBase> Parameters => _parameters;

        private readonly NamedList<ParameterBase> _parameters = new NamedList<ParameterBase>();

        /// <summary>Adds a setting.</summary>
        public void Add(ParameterBase parameter)
        {
            _parameters.Add(parameter);
        }

        /// <summary>The user's folder named <paramref name="name"/>.</summary>
        public string ParseUserFolderPath(string name)
        {
            return Path.Combine(_userFolder, name);
        }
    }

    /// <summary>
    /// The scanner's folders.
    /// </summary>
    public class HostPathManager : IPathManager
    {
        /// <summary>Makes the manager.</summary>
        public HostPathManager(string factoryDefaultPath)
        {
            FactoryDefaultPath = factoryDefaultPath;
        }

        /// <summary>The folder of the factory presets.</summary>
        public string FactoryDefaultPath { get; private set; }
    }

    /// <summary>
    /// The render layer: nothing is drawn; the caliper flags are only kept.
    /// </summary>
    public class HostRenderService : IRenderService, IAuxiliaryLineLayer
    {
        /// <summary>Raised by <see cref="Point"/> for each pointer action.</summary>
        public event EventHandler<VisualAreaEventArgs> PositionChanged;

        /// <summary>Never raised.</summary>
        public event EventHandler<VisualSelectedEventArgs> VisualSelected;

        /// <summary>Raised when replayed adorners are cleared.</summary>
        public event EventHandler ReplayedAdornersCleared;

        /// <summary>This object.</summary>
        public IAuxiliaryLineLayer AuxiliaryLineLayer => this;

        /// <summary>Shows the arrow cursor.</summary>
        public bool IsShowArrowCursor { get; set; }

        /// <summary>Shows the layer.</summary>
        public bool IsVisible { get; set; }

        /// <summary>The vertical line may move.</summary>
        public bool AuxiliaryLineVerticalMoveable { get; set; }

        /// <summary>The horizontal line may move.</summary>
        public bool AuxiliaryLineHorizontalMoveable { get; set; }

        /// <summary>Raises <see cref="ReplayedAdornersCleared"/>.</summary>
        public void ClearReplayedAdorners()
        {
            ReplayedAdornersCleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The screen is the logical plane.</summary>
        public Point ConvertToScreenPosition(IVisualArea visualArea, Point logicalPoint) => logicalPoint;

        /// <summary>Reports a pointer action as the render host would.</summary>
        public void Point(PointInfo pointInfo)
        {
            PositionChanged?.Invoke(this, new VisualAreaEventArgs(pointInfo));
        }
    }

    /// <summary>
    /// The image clipboard: saves nothing; the data writers are kept.
    /// </summary>
    public class HostClipboardService : IClipboardService, IClipImageFileOperator
    {
        /// <summary>Never raised.</summary>
        public event EventHandler<ClipImageDisplayedEventArgs> ClipImageDisplayed;

        /// <summary>Never saving.</summary>
        public bool IsTakingClipImage => false;

        /// <summary>This object.</summary>
        public IClipImageFileOperator ImageFileOperator => this;

        /// <summary>No saved images.</summary>
        public object GetClipImage(IVisual visual) => null;

        /// <summary>Keeps nothing.</summary>
        public void RegisterAuxiliaryDataSerializer(string identity, Action<string> serializer)
        {
        }

        /// <summary>Keeps nothing.</summary>
        public void RegisterAdornerSerializationFilter(Func<IAdorner, bool?> filter)
        {
        }

        /// <summary>Keeps nothing.</summary>
        public void UnRegisterAdornerSerializationFilter(Func<IAdorner, bool?> filter)
        {
        }
    }

    /// <summary>
    /// The windows: none can be shown here, so none is made.
    /// </summary>
    public class HostUiService : IUiService
    {
        /// <summary>Never raised.</summary>
        public event EventHandler TopUiChanged;

        /// <summary>No window.</summary>
        public IWindow Top => null;

        /// <summary>No window.</summary>
        public IWindow TouchPanelRoot => null;

        /// <summary>No window is made.</summary>
        public IWindow CreateWindow(string name, object parameter = null) => null;

        /// <summary>Nothing to show.</summary>
        public void ShowUi(IWindow window)
        {
        }

        /// <summary>No window is open; <paramref name="done"/> runs at once.</summary>
        public void CancelAllWindow(Action done, bool includeTouchPanel, bool animate, params string[] except)
        {
            done?.Invoke();
        }
    }
}
