/*
 * Drives a measurement results panel that sits in one corner of the DICOM view. On construction it
 * reads the position and font size from the measure manager's settings. It listens to settings and
 * tool-item changes only while IsActive is true, and turning IsActive off hides the panel and
 * detaches both handlers. While active, visibility follows the current measure tool item and the
 * ShowResultWindow setting. Two commands move the panel around the corners and expand or collapse
 * it, and Results shares the active state through Results.IsActive.
 */
namespace DicomDisplayPlugin.DicomDisplayer.ViewModels {

    using System;
    using System.Windows;
    using DicomDisplayPlugin.Manager;
    using DicomDisplayPlugin.Manager.ImplManagers;
    using DicomDisplayPlugin.Managers.DicomMeasure;
    using DicomDisplayPlugin.Managers.DicomMeasure.Common;
    using DicomDisplayPlugin.ViewModels.DicomMeasure.Results;
    using Alsaren.IUS.Common.Client.ViewModels;

    public class DicomResultWindowViewModel : ViewModel {

        #region Fields

        /// <summary>
        /// Fetched once in the constructor; its two events are the panel's only inputs after
        /// construction.
        /// </summary>
        private readonly IDicomMeasureManager _dicomMeasureManager;

        /// <summary>
        /// Default size limits; 480 is also the height limit that comes back when the panel
        /// collapses.
        /// </summary>
        private readonly double _defaultMaxWidth = 500;
        private readonly double _defaultMaxHeight = 480;

        private DicomResultsControlViewModel _results;
        private double _maxWidth;
        private double _maxHeight;
        private VerticalAlignment _verticalAlignment;
        private HorizontalAlignment _horizontalAlignment;
        private bool _isShowButtons;
        private bool _isActive;

        #endregion Fields

        #region Properties

        public DicomResultsControlViewModel Results {
            get {
                return _results;
            }
            private set {
                if (_results != value) {
                    _results = value;
                    OnPropertyChanged(() => Results);
                }
            }
        }

        public VerticalAlignment VerticalAlignment {
            get {
                return _verticalAlignment;
            }
            private set {
                if (_verticalAlignment != value) {
                    _verticalAlignment = value;
                    OnPropertyChanged(() => VerticalAlignment);
                }
            }
        }

        public HorizontalAlignment HorizontalAlignment {
            get {
                return _horizontalAlignment;
            }
            private set {
                if (_horizontalAlignment != value) {
                    _horizontalAlignment = value;
                    OnPropertyChanged(() => HorizontalAlignment);
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, MaxWidth and MaxHeight raise a change on every assignment,
        /// even when the value is equal.
        /// </summary>
        public double MaxWidth {
            get {
                return _maxWidth;
            }
            private set {
                _maxWidth = value;
                OnPropertyChanged(() => MaxWidth);
            }
        }

        public double MaxHeight {
            get {
                return _maxHeight;
            }
            private set {
                _maxHeight = value;
                OnPropertyChanged(() => MaxHeight);
            }
        }

        public bool IsShowButtons {
            get {
                return _isShowButtons;
            }
            private set {
                if (_isShowButtons != value) {
                    _isShowButtons = value;
                    OnPropertyChanged(() => IsShowButtons);
                }
            }
        }

        /// <summary>
        /// The equality check guards the subscriptions. Handlers are added only on a change from
        /// false to true and removed only on a change from true to false, so setting the same value
        /// twice never doubles or drops them.
        /// </summary>
        public bool IsActive {
            get {
                return _isActive;
            }
            set {
                if (_isActive != value) {
                    _isActive = value;
                    if (_isActive) {
                        _dicomMeasureManager.MeasurDicomSettings.SettingValueChanged += MeasurDicomSettings_SettingValueChanged;
                        _dicomMeasureManager.CurrentDicomToolItemChanged += OnCurrentMearsureItemChanged;
                    } else {
                        // Deactivating hides the panel at once; it stays hidden until a tool-item
                        // or settings change arrives after the next activation.
                        IsVisible = false;
                        _dicomMeasureManager.MeasurDicomSettings.SettingValueChanged -= MeasurDicomSettings_SettingValueChanged;
                        _dicomMeasureManager.CurrentDicomToolItemChanged -= OnCurrentMearsureItemChanged;
                    }
                    // Results gets the same flag on each change, so both view models turn on and
                    // off together.
                    Results.IsActive = _isActive;
                }
            }
        }

        #endregion Properties

        #region Commands

        public ButtonCommand AlignmentCommand {
            get;
        }

        public ToggleCommand ExpanderCommand { get; private set; }

        #endregion Commands

        #region Constructors

        /// <summary>
        /// Starts hidden whatever the settings say; only the handlers wired up while IsActive is
        /// true make it visible.
        /// </summary>
        public DicomResultWindowViewModel() {
            IsVisible = false;

            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();

            //init commands
            AlignmentCommand = new ButtonCommand(OnAlignmentCommandExecute, "Alignment");
            ExpanderCommand = new ToggleCommand(OnExpanderCommandExecute, "ExpandResult");

            //control prop init
            MaxHeight = _defaultMaxHeight;
            MaxWidth = _defaultMaxWidth;
            IsShowButtons = true;

            //deal all other initialize
            Results = new DicomResultsControlViewModel();

            SetAlignment(_dicomMeasureManager.MeasurDicomSettings.ShowResultLocation);
            Results.FontSize = Convert.ToDouble(_dicomMeasureManager.MeasurDicomSettings.ShowResultFontSize);
        }

        #endregion Constructors

        #region Implements Methods

        /// <summary>
        /// Maps a corner setting onto the two alignments; a location outside the four corners
        /// leaves the current alignment unchanged.
        /// </summary>
        private void SetAlignment(AnnotationLocationEnum location) {
            switch (location) {
                case AnnotationLocationEnum.TopLeft:
                    HorizontalAlignment = HorizontalAlignment.Left;
                    VerticalAlignment = VerticalAlignment.Top;
                    break;

                case AnnotationLocationEnum.TopRight:
                    HorizontalAlignment = HorizontalAlignment.Right;
                    VerticalAlignment = VerticalAlignment.Top;
                    break;

                case AnnotationLocationEnum.BottomLeft:
                    HorizontalAlignment = HorizontalAlignment.Left;
                    VerticalAlignment = VerticalAlignment.Bottom;
                    break;

                case AnnotationLocationEnum.BottomRight:
                    HorizontalAlignment = HorizontalAlignment.Right;
                    VerticalAlignment = VerticalAlignment.Bottom;
                    break;
            }
        }

        /// <summary>
        /// Acts only when the sender is an IDicomMeasureManager. With no current tool item the
        /// panel hides; otherwise the ShowResultWindow setting decides.
        /// </summary>
        private void OnCurrentMearsureItemChanged(object sender, EventArgs e) {
            var manager = sender as IDicomMeasureManager;
            if (manager != null) {
                if (manager.CurrentDicomToolItem == null) {
                    IsVisible = false;
                } else {
                    IsVisible = _dicomMeasureManager.MeasurDicomSettings.ShowResultWindow;
                }
            }
        }

        /// <summary>
        /// Moves the panel one corner per press by changing one axis at a time: TopLeft to
        /// BottomLeft, BottomLeft to BottomRight, BottomRight to TopRight, then TopRight back to
        /// TopLeft. Alignments such as Center or Stretch are left as they are.
        /// </summary>
        private void OnAlignmentCommandExecute(object obj) {
            switch (HorizontalAlignment) {
                case HorizontalAlignment.Left:
                    switch (VerticalAlignment) {
                        case VerticalAlignment.Top:
                            VerticalAlignment = VerticalAlignment.Bottom;
                            break;
                        case VerticalAlignment.Bottom:
                            HorizontalAlignment = HorizontalAlignment.Right;
                            break;
                    }
                    break;
                case HorizontalAlignment.Right:
                    switch (VerticalAlignment) {
                        case VerticalAlignment.Top:
                            HorizontalAlignment = HorizontalAlignment.Left;
                            break;
                        case VerticalAlignment.Bottom:
                            VerticalAlignment = VerticalAlignment.Top;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// The toggle's checked state is flipped here by hand, before the branch below reads it.
        /// </summary>
        private void OnExpanderCommandExecute(object obj) {
            //change expand flag
            ExpanderCommand.IsChecked = !ExpanderCommand.IsChecked;

            //expand logic
            if (ExpanderCommand.IsChecked) {
                // When expanded, the width limit becomes NaN and the height limit ends at the
                // height of the manager's DicomFeaturesManager.
                MaxWidth = double.NaN;
                MaxHeight = double.NaN;
                MaxHeight = _dicomMeasureManager.DicomFeaturesManager.Height;
            } else {
                // When collapsed, the height limit returns to the 480 default.
                MaxHeight = _defaultMaxHeight;
            }
        }

        /// <summary>
        /// Re-reads all three settings on any setting change, so corner, visibility and font size
        /// follow the settings without knowing which one changed.
        /// </summary>
        private void MeasurDicomSettings_SettingValueChanged(object sender, EventArgs e) {
            SetAlignment(_dicomMeasureManager.MeasurDicomSettings.ShowResultLocation);
            IsVisible = _dicomMeasureManager.MeasurDicomSettings.ShowResultWindow;
            Results.FontSize = Convert.ToDouble(_dicomMeasureManager.MeasurDicomSettings.ShowResultFontSize);
        }

        /// <summary>
        /// Detaches both handlers in case the view model is disposed while still active.
        /// </summary>
        protected override void DoDispose() {
            if (_dicomMeasureManager != null) {
                _dicomMeasureManager.CurrentDicomToolItemChanged -= OnCurrentMearsureItemChanged;
                _dicomMeasureManager.MeasurDicomSettings.SettingValueChanged -= MeasurDicomSettings_SettingValueChanged;
            }

            base.DoDispose();
        }

        #endregion Implements Methods
    }
}
