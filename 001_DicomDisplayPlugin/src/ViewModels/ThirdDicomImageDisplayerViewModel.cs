/*
 * Loads a frame range from a video display channel into a single replay visual for one image slot,
 * and passes measurement settings and AI overlay data on to its view. LoadDataByChannel reads the
 * start frame's bytes and sets pixel spacing on the shared measure manager's standard line. It
 * then disposes the old visuals on the UI dispatcher and installs a new ThirdDicomReplayVisual,
 * whose size flows into DicomAreaViewModel through the Width and Height setters. IsActive is
 * copied to the active visual, the area and the results view models. The settings subscription
 * made in the constructor is removed in DoDispose, which also calls Close. The AI methods only
 * raise events for the view, and the description is sent as JSON together with a pixel length.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Common.Models;
using DicomDisplayPlugin.DicomDisplayer.ViewModels;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Areas;
using DisplayPlugin.Common.Managers.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Vid2;
using Alsaren.miviVel.Common.Vid2.Visuals;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using Newtonsoft.Json;
using Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis;

namespace DicomDisplayPlugin.ViewModels
{
    public class ThirdDicomImageDisplayerViewModel : ViewModel
    {
        private readonly IUiManager _uiManager;
        /// <summary>
        /// Both managers are fetched once from AppManager in the constructor; the measure manager's
        /// standard line also holds the pixel spacing set during loading.
        /// </summary>
        private readonly Managers.DicomMeasure.IDicomMeasureManager _dicomMeasureManager;
        public int Index { get; }
        /// <summary>
        /// The frame range is stored by the three-argument LoadDataByChannel and by
        /// WaitingForImageAchieved, and Close sets it back to 0.
        /// </summary>
        public int StartFrameIndex { get; private set; }
        public int EndFrameIndex { get; private set; }
        
        private bool _isActive;
        /// <summary>
        /// The setter raises its notification and passes the value on to the child view models even
        /// when the value has not changed.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                OnIsActiveChanged();
                OnPropertyChanged(() => IsActive);
            }
        }

        private double _width;
        /// <summary>
        /// Each Width or Height assignment copies both dimensions into DicomAreaViewModel, so a
        /// load that sets Width and then Height copies them twice.
        /// </summary>
        public double Width
        {
            get => _width;
            private set
            {
                _width = value;
                OnImageSizeChanged();
                OnPropertyChanged(() => Width);
            }
        }

        private double _height;
        public double Height
        {
            get => _height;
            private set
            {
                _height = value;
                OnImageSizeChanged();
                OnPropertyChanged(() => Height);
            }
        }
        /// <summary>
        /// TotalHeight has no setter of its own; OnImageSizeChanged raises its notification so
        /// bindings refresh with Height.
        /// </summary>
        public double TotalHeight => Height;
        public double CoerciveOffset => 0;

        private bool _hasVisual;
        /// <summary>
        /// Notifies only on a real change, which is why the inactive branch of LoadDataByChannel
        /// raises the HasVisual notification itself.
        /// </summary>
        public bool HasVisual
        {
            get => _hasVisual;
            set
            {
                if (_hasVisual != value)
                {
                    _hasVisual = value;
                    OnPropertyChanged(() => HasVisual);
                }
            }
        }

       public bool _aiVisibility = true;
        public bool AiVisibility
        {
            get => _aiVisibility;
            set
            {
                _aiVisibility = value;
                OnPropertyChanged(() => AiVisibility);
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification, unlike its neighbours.
        /// </summary>
        public bool IsHideAI { get; set; } = true;

        private bool _holdMeasureWhenSaveImage;
        /// <summary>
        /// Mirrors the HoldMeasureLine setting, copied in the constructor and again on every
        /// SettingValueChanged.
        /// </summary>
        public bool HoldMeasureWhenSaveImage
        {
            get => _holdMeasureWhenSaveImage;
            set
            {
                if (_holdMeasureWhenSaveImage != value)
                {
                    _holdMeasureWhenSaveImage = value;
                    OnPropertyChanged(() => HoldMeasureWhenSaveImage);
                }
            }
        }
        

        public ButtonCommand ChangeSizeCommand { get; }
        #region Display Channel

        public event EventHandler<DrawAIRectangleInfo> AIRecetangleChanged;
        public event EventHandler AIOutLineChanged;

        public ThirdDicomImageDisplayerViewModel(int index)
        {
            // The command starts hidden; executing it only raises ChangeSizeRequested.
            ChangeSizeCommand = new ButtonCommand(OnChangeSizeCommand, "ChangeSize") { IsVisible = false };

            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            _dicomMeasureManager = AppManager.Instance.GetManager<Managers.DicomMeasure.IDicomMeasureManager>();
            Index = index;

            Visuals = new ObservableCollection<ThirdDicomVisualViewModel>();
            DicomAreaViewModel = new DicomAreaViewModel();
            DicomResults = new DicomResultWindowViewModel();
            // DoDispose removes this handler; without that, the manager's settings object would
            // keep this view model alive.
            _dicomMeasureManager.MeasurDicomSettings.SettingValueChanged += OnSettingValueChanged;

            HoldMeasureWhenSaveImage = _dicomMeasureManager.MeasurDicomSettings.HoldMeasureLine;
        }

        #endregion

        public ObservableCollection<ThirdDicomVisualViewModel> Visuals { get; set; }
        public IVisual ActiveVisual { get; private set; }
        public DicomResultWindowViewModel DicomResults { get; }
        public DicomAreaViewModel DicomAreaViewModel { get; }
        public event EventHandler<string> UpdateAIVaidDescription;
        /// <summary>
        /// Raised by the change-size button; the panel that created this displayer switches its
        /// full screen on it.
        /// </summary>
        public event EventHandler ChangeSizeRequested;
        /// <summary>
        /// ActiveVisual is null until the first successful load, so only the area and results view
        /// models receive the flag then.
        /// </summary>
        private void OnIsActiveChanged()
        {
            if (ActiveVisual != null)
            {
                ActiveVisual.IsActive = IsActive;
            }
            DicomAreaViewModel.IsActive = IsActive;
            DicomResults.IsActive = IsActive;
        }

        private void OnImageSizeChanged()
        {
            DicomAreaViewModel.Width = Width;
            DicomAreaViewModel.Height = Height;
            OnPropertyChanged(() => TotalHeight);
        }


        /// <summary>
        /// Stores the range first because the two-argument overload reads StartFrameIndex and
        /// EndFrameIndex from these properties.
        /// </summary>
        public void LoadDataByChannel(IVidDisplayChannel viddisplayChannel, int startframeIndex, int endFrameIndex, bool active)
        {
            StartFrameIndex = startframeIndex;
            EndFrameIndex = endFrameIndex;
            LoadDataByChannel(viddisplayChannel, active);
        }

        #region Private Methods

        /// <summary>
        /// Failures are logged rather than thrown, and the finally block also runs after the early
        /// return on missing frame data.
        /// </summary>
        public async void LoadDataByChannel(IVidDisplayChannel viddisplayChannel, bool active = true)
        {
            try
            {
                var srtframeImageData = viddisplayChannel.GetImageData(StartFrameIndex);

                if (srtframeImageData == null)
                {
                    return;
                }

                var alsarenImage = AlsarenImage.FromBytes(srtframeImageData);

                // Sets the spacing before any visual is built; UpdateVaidDescription later reads
                // CurrentPixelSpacing from the same standard line.
                _dicomMeasureManager.StandardLine.SetPixelSpacingFromImageData(viddisplayChannel.ExamData, viddisplayChannel.ExtendedData);

                // Invoke runs the block synchronously on the UI thread, where the bound Visuals
                // collection and the size properties must change.
                _uiManager.MainDispatcher.Invoke(() =>
                {
                    // Old visuals are disposed before the collection is cleared, so no replay
                    // visual is dropped without cleanup.
                    foreach (var visual in Visuals)
                    {
                        visual.Dispose();
                    }

                    Visuals.Clear();
                    // Takes the first visual description from the frame, which may be null if the
                    // frame holds none.
                    var visualInfo = alsarenImage.Visuals.FirstOrDefault();
                    // A non-positive frame rate is clamped to zero, so -5 becomes 0 and 25 stays
                    // 25; the second argument is true when the channel holds at least one image.
                    var thirdDicomReplayVisual = new ThirdDicomReplayVisual(
                        viddisplayChannel.FrameRate <= 0 ? 0 : viddisplayChannel.FrameRate,
                        viddisplayChannel.ImageCount > 0);
                    thirdDicomReplayVisual.SetRecord(viddisplayChannel, StartFrameIndex, EndFrameIndex, visualInfo);

                    var dicomVisualViewModel = new ThirdDicomVisualViewModel(thirdDicomReplayVisual);
                    Visuals.Add(dicomVisualViewModel);
                    ActiveVisual = thirdDicomReplayVisual;
                    HasVisual = true;

                    Width = alsarenImage.Width;
                    Height = alsarenImage.Height;
                });


            }
            catch (Exception e)
            {
                Logger.WriteLineError($"ImageDisplayer load data exception: {e}");
            }
            finally
            {
                // For an inactive slot the visual is switched off after loading; with no visual
                // loaded, only the HasVisual notification is raised.
                if (!active)
                {
                    _uiManager.MainDispatcher.Invoke(() =>
                    {
                        if (ActiveVisual != null)
                        {
                            ActiveVisual.IsActive = false;
                        }
                        OnPropertyChanged(() => HasVisual);
                    });
                }
            }
        }

        /// <summary>
        /// A null result or a null image sends a null payload, so listeners can clear any drawn
        /// rectangle.
        /// </summary>
        public void DrawAIRectangle(Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis.AIDiagResultInfo aiResut, AlsarenImage image)
        {
            if (aiResut == null || image == null)
            {
                AIRecetangleChanged?.Invoke(this, null);
                return;
            }
            AIRecetangleChanged?.Invoke(this, new DrawAIRectangleInfo
            {
                ImageWidth = image.Width,
                ImageHeight = image.Height,
                AIDiagResultInfo = aiResut
            });
        }





        /// <summary>
        /// Only records the range without loading; a later LoadDataByChannel(channel, active) or
        /// ResetCurrentFrame uses it.
        /// </summary>
        public void WaitingForImageAchieved(int startframeIndex, int endFrameIndex)
        {
            StartFrameIndex = startframeIndex;
            EndFrameIndex = endFrameIndex;
        }

        /// <summary>
        /// Re-reads the start frame into the existing visual and does nothing if there is no
        /// channel, no visual, or empty frame data.
        /// </summary>
        public void ResetCurrentFrame(IVidDisplayChannel displayChannel)
        {
            if (displayChannel == null) return;
            var activeVisual = ActiveVisual;
            if (activeVisual == null) return;

            var index = StartFrameIndex;
            byte[] srtframeImageData = displayChannel.GetImageData(index);
            if (srtframeImageData == null || srtframeImageData.Length == 0) return;
            var alsarenImage = AlsarenImage.FromBytes(srtframeImageData);

            // Unlike loading, which takes the first visual, this picks the visual whose indicator
            // equals the default AlsarenVisualIndicator value, or null if none matches.
            var activeIndicator = default(AlsarenVisualIndicator);
            var active = alsarenImage.Visuals.FirstOrDefault(x => x.Indicator == activeIndicator);

            activeVisual.SetRecord(displayChannel, StartFrameIndex, EndFrameIndex, active);
        }

        /// <summary>
        /// Resets the range and empties Visuals, so HasVisual goes false and the view can drop the
        /// image.
        /// </summary>
        internal void Close()
        {
            StartFrameIndex = 0;
            EndFrameIndex = 0;
            foreach (var visual in Visuals)
            {
                visual.Dispose();
            }
            Visuals.Clear();
            HasVisual = false;
        }
        private void OnSettingValueChanged(object sender, EventArgs e)
        {         
            HoldMeasureWhenSaveImage = _dicomMeasureManager.MeasurDicomSettings.HoldMeasureLine;
        }
        #endregion

        private void OnChangeSizeCommand(object obj)
        {
            ChangeSizeRequested?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Close disposes the visuals before the settings handler is detached and the base cleanup
        /// runs.
        /// </summary>
        protected override void DoDispose()
        {
            Close();
            _dicomMeasureManager.MeasurDicomSettings.SettingValueChanged -= OnSettingValueChanged;
          
            base.DoDispose();
        }

        public void ChangeOutLine()
        {
            AIOutLineChanged?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateVaidDescription(System.Collections.Generic.Dictionary<int, Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis.DetectedObjectInfo> data)
        {
            // The pixel length starts as the horizontal physical spacing and is divided by 10 when
            // the unit is cm, so 0.5 becomes 0.05.
            double pixelLength = _dicomMeasureManager.StandardLine.CurrentPixelSpacing.PhysicalDeltaX;
            if (_dicomMeasureManager.StandardLine.MearsureUnit == MearsureUnit.cm)
               pixelLength /=10;

            VaidDescriptionData vaidDescriptionData = new VaidDescriptionData
            {
                DescriptionData = data,
                PixelLength = pixelLength
            };

            // The JSON carries the detected objects keyed by their int ids together with
            // PixelLength.
            string json = JsonConvert.SerializeObject(vaidDescriptionData);
            UpdateAIVaidDescription?.Invoke(this, json);
        }
    }


    /// <summary>
    /// A payload shape for JSON; Json.NET serializes the public PixelLength field alongside the
    /// DescriptionData property.
    /// </summary>
    public class VaidDescriptionData
    { 
        public System.Collections.Generic.Dictionary<int, DetectedObjectInfo> DescriptionData { get; set; }
        public double PixelLength;
    }
}
