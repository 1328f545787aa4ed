/*
 * Runs the overlays drawn on top of the DICOM area: a ruler (RadarTickBarViewModel), an auxiliary
 * line and an annotation eraser. Activation turns the ruler on, parks the auxiliary line and
 * eraser outside the area, and attaches handlers for tool-item changes and standard-line value
 * changes. Deactivation, finalization and DoDispose all go through DisposeEvent, which turns these
 * off and detaches the handlers. The current tool item decides which overlays show, and the
 * ruler's length, position and label are rebuilt from the standard line's pixel spacing.
 */
using System;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.ToolItems;
using DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels;
using Alsaren.IUS.Common.Args;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Areas
{
    using System;
    using DicomDisplayPlugin.Manager;
    using Alsaren.IUS.Common.Client.ViewModels;

    /// <summary>
    /// 测距Dicom可视区域ViewModel
    /// </summary>
    public class MearsureDicomAreaVisualViewModel : MearsureAreaViewModelBase
    {
        /// <summary>
        /// Dicom测量管理类
        /// </summary>
        private readonly IDicomMeasureManager _dicomMeasureManager;

        /// <summary>
        /// 标尺TickBarViewModel
        /// </summary>
        private RadarTickBarViewModel _radarTickBarViewModel;

        private readonly IUiManager _uiManager;

        /// <summary>
        /// 辅助线ViewModel
        /// </summary>
        private DicomAuxiliaryLineViewModel _dicomAuxiliaryLineViewModel;
        /// <summary>
        /// 标注橡皮擦ViewModel
        /// </summary>
        private DicomEraserViewModel _dicomEraserViewModel;

        /// <summary>
        /// 标尺TickBarViewModel
        /// </summary>
        public RadarTickBarViewModel RadarTickBarViewModel
        {
            get { return _radarTickBarViewModel; }
            set
            {
                _radarTickBarViewModel = value;
            }
        }

        /// <summary>
        /// 辅助线
        /// </summary>
        public DicomAuxiliaryLineViewModel DicomAuxiliaryLineViewModel
        {
            get { return _dicomAuxiliaryLineViewModel; }
            set { _dicomAuxiliaryLineViewModel = value; }
        }

        public DicomEraserViewModel DicomEraserViewModel
        {
            get { return _dicomEraserViewModel; }
            set { _dicomEraserViewModel = value; }
        }

        /// <summary>
        ///     构造器
        /// </summary>
        public MearsureDicomAreaVisualViewModel()
        {
            // All three overlay view models are created here. The public setters can replace any
            // of them later.
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            _radarTickBarViewModel = new RadarTickBarViewModel();
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            _dicomAuxiliaryLineViewModel = new DicomAuxiliaryLineViewModel();
            _dicomEraserViewModel = new DicomEraserViewModel();
        }

        /// <summary>
        ///     析构
        /// </summary>
        ~MearsureDicomAreaVisualViewModel()
        {
            DisposeEvent();
        }

        /// <summary>
        /// 激活、未激活
        /// </summary>
        protected override void OnActiveChanged(bool value)
        {
            // Deactivation and activation are routed to DisposeEvent and RegisteredEvents. The
            // ruler geometry is not rebuilt here, only on tool changes and standard-line value
            // changes.
            if (!value)
            {
                DisposeEvent();
            }
            else
            {
                RegisteredEvents();
            }
        }

        private void OnCurrentMearsureItemChanged(object sender, EventArgs e)
        {
            var mgr = sender as IDicomMeasureManager;
            if (mgr != null)
            {
                // For example, selecting the standard line tool hides the ruler, and selecting the
                // eraser shows the ruler only if ShowStandardLine is on and swaps the auxiliary
                // line for the eraser. Clearing the tool, or any change while inactive, hides the
                // ruler and turns off both the auxiliary line and the eraser.
                if (IsActive && mgr.CurrentDicomToolItem != null)
                {
                    if (mgr.CurrentDicomToolItem is DicomStandardLineToolItem)
                    {
                        _radarTickBarViewModel.IsVisible = false;
                    }
                    else
                    {
                        // The ruler is rebuilt before it is shown, so it appears with the current
                        // spacing and label.
                        InitRadarTickBarViewModel();  
                        _radarTickBarViewModel.IsVisible = _dicomMeasureManager.MeasurDicomSettings.ShowStandardLine;
                    }

                    // While a tool is current, exactly one of the auxiliary line and the eraser is
                    // active.
                    if (mgr.CurrentDicomToolItem is AnnotationEraserToolItem)
                    {
                        _dicomAuxiliaryLineViewModel.IsActive = false;
                        _dicomEraserViewModel.IsActive = true;
                    }
                    else
                    {
                        _dicomEraserViewModel.IsActive = false;
                        _dicomAuxiliaryLineViewModel.IsActive = true;
                    }
                }
                else
                {
                   _radarTickBarViewModel.IsVisible = false;
                   _dicomAuxiliaryLineViewModel.IsActive = false;
                   _dicomEraserViewModel.IsActive = false;
                }
            }
        }

        private void OnIsValueChanged(object sender, EventArgs e)
        {
            InitRadarTickBarViewModel();
        }
         
        /// <summary>
        /// The ruler height is fixed at 10. It is centred horizontally and raised two heights above
        /// the bottom edge. If there is no pixel spacing, only the label is refreshed, and without a
        /// standard line not even the label is; length and location keep their old values.
        /// </summary>
        private void InitRadarTickBarViewModel()
        {
            _radarTickBarViewModel.Height = 10;

            if (_dicomMeasureManager.StandardLine != null && _dicomMeasureManager.StandardLine.CurrentPixelSpacing != null)
            {
                // The ruler length in pixels is the default physical length divided by the
                // horizontal physical pixel spacing, rounded to two places with Math.Round's
                // default midpoint-to-even rule. For example, a quotient of 33.3333 becomes 33.33.
                double length = Math.Round(StandardLine.DefaultPhysicsLength / _dicomMeasureManager.StandardLine.CurrentPixelSpacing.PhysicalDeltaX, 2); 

                _radarTickBarViewModel.Length = length;
                // For example, with Width 500, Height 400 and length 33.33, the ruler starts at x
                // = 250 − 16.665 = 233.335 and y = 400 − 2 × 10 = 380.
                _radarTickBarViewModel.Location = new MeasureDicomPoint(Width / 2 - _radarTickBarViewModel.Length / 2, Height - _radarTickBarViewModel.Height * 2);
            }
            if (_dicomMeasureManager.StandardLine != null)
            {
                _radarTickBarViewModel.TickBarLabel = GetTickBarLabel();
            }
        }

        private string GetTickBarLabel()
        {
            // Looks the manager up again from AppManager into a local that hides the field of the
            // same name.
            var _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            // The label is the default physical length as formatted by the standard line's
            // GetLengthWithUnit, followed directly by MearsureUnit with no separator.
            return string.Format("{0}", _dicomMeasureManager.StandardLine.GetLengthWithUnit(StandardLine.DefaultPhysicsLength))
                + string.Format("{0}", _dicomMeasureManager.StandardLine.MearsureUnit);
        }

        private void DisposeEvent()
        {
            // Making the ruler inactive also makes it hide itself and detach its own handlers.
            _radarTickBarViewModel.IsActive = false;
             
            if(DicomAuxiliaryLineViewModel != null)
            {
                DicomAuxiliaryLineViewModel.IsActive = false;
                // A mouse location of (−20, −20) places these overlays above and to the left of
                // the visible area.
                DicomAuxiliaryLineViewModel.MouseLocation = new MeasureDicomPoint(-20, -20);
                DicomEraserViewModel.IsActive = false;
                DicomEraserViewModel.MouseLocation = new MeasureDicomPoint(-20, -20);
            }

            if (_dicomMeasureManager != null)
            {
                // Removing a handler that was never attached has no effect, so this teardown can
                // run whether or not activation happened.
                _dicomMeasureManager.CurrentDicomToolItemChanged -= OnCurrentMearsureItemChanged;
                if (_dicomMeasureManager.StandardLine != null)
                {
                    _dicomMeasureManager.StandardLine.IsValueChanged -= OnIsValueChanged;
                }
            }
        }

        private void RegisteredEvents()
        {
            //开启RadarTickBar
            _radarTickBarViewModel.IsActive = true;

            // The auxiliary line and eraser start parked outside the area and are not activated
            // here. OnCurrentMearsureItemChanged decides which one becomes active.
            if (DicomAuxiliaryLineViewModel != null)
            {
                DicomAuxiliaryLineViewModel.MouseLocation = new MeasureDicomPoint(-20, -20);
            }

            if (DicomEraserViewModel != null)
            {
                DicomEraserViewModel.MouseLocation = new MeasureDicomPoint(-20, -20);
            }

            if (_dicomMeasureManager != null)
            {
                _dicomMeasureManager.CurrentDicomToolItemChanged += OnCurrentMearsureItemChanged;
                if (_dicomMeasureManager.StandardLine != null)
                {
                    // If there is no standard line at activation time, no value-changed handler is
                    // attached and the ruler is rebuilt only on tool changes.
                    _dicomMeasureManager.StandardLine.IsValueChanged += OnIsValueChanged;
                }
            }
        }

        #region override methods

        protected override void DoDispose()
        {
            // Runs the same teardown as deactivation, then the base class disposal.
            DisposeEvent();
            base.DoDispose();
        }

        #endregion
    }

}
