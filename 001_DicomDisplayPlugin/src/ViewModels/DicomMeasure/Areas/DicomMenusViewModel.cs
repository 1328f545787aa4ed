/*
 * Top-level view model for the measurement menu: it owns the measure-tool and annotation sub-menus
 * and the start, calibration and option-window commands, and it reacts to three manager events.
 * Activation state follows the manager's IsActive event; any change stops a running measurement,
 * and deactivation shows the start button again. Starting a measurement hides that button and
 * marks the manager as running. It then either restricts the menu to the standard line or selects
 * the first measure tool, depending on whether pixel spacing still has to be set. Calibration
 * makes a private standard-line tool item the manager's current tool.
 */
using System.Windows.Input;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations;
using System;
using System.Windows;
using Alsaren.IUS.Common.Client.ViewModels;
using DicomDisplayPlugin.ViewModels.SystemSetting;
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems;
using System.Linq;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Areas
{
    public class DicomMenusViewModel : ViewModel
    {
        private bool _isActive;
        private bool _isSelectedStandardLine;
        /// <summary>
        /// Created here with new, so it is a different object from the tool items the manager
        /// already listed; CalibrationCommand hands it to the manager.
        /// </summary>
        private DicomStandardLineToolItem _dicomStandardLineToolItem;
        private readonly IDicomMeasureManager _dicomMeasureManager;
        private readonly IUiManager _uiManager;
        private bool _isOnlyStandardLineEnabled;
        public ButtonCommand ClickToStart { get; }
        public ViewModel AncesterViewModel { get; private set; }
        public bool IsSelectedStandardLine
        {
            get { return _isSelectedStandardLine; }
            set
            {
                _isSelectedStandardLine = value;
                OnPropertyChanged(() => IsSelectedStandardLine);
            }
        }


        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;

                    if (!_isActive)
                    {
                        ClickToStart.IsVisible = true;
                    }
                    // Runs on activation and deactivation alike, so after any change ClickToStart
                    // must be executed again to resume measuring.
                    _dicomMeasureManager.IsMeasureRunning = false;
                    OnPropertyChanged(() => IsActive);
                }
            }
        }
        public bool IsOnlyStandardLineEnabled
        {
            get { return _isOnlyStandardLineEnabled; }
            set
            {
                _isOnlyStandardLineEnabled = value;
                // Turning the restriction off picks the first measure tool, or clears the
                // selection and the manager's current tool when the list is empty. Turning it on
                // leaves the selection as it is.
                if (!_isOnlyStandardLineEnabled)
                {
                    DicomMeasureMenusViewModel.SelectedDicomMeasureItemViewModel = DicomMeasureMenusViewModel.DicomMeasureItemCollection.Count > 0 ? DicomMeasureMenusViewModel.DicomMeasureItemCollection.First() : null;
                }
                OnPropertyChanged(() => IsOnlyStandardLineEnabled);
            }
        }
        public ICommand CalibrationCommand { get; }
        public ButtonCommand ShowOptionWindowCommand { get; }

        public DicomMeasureMenusViewModel DicomMeasureMenusViewModel { get; }
        public AnnotationMenusViewModel AnnotationMenusViewModel { get; }

        public DicomMenusViewModel(ViewModel ancester)
        {
            IsVisible = false;
            AncesterViewModel = ancester;
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            ClickToStart = new ButtonCommand(OnExecuteClickToStart, "ClickToStart");
            CalibrationCommand = new ButtonCommand(OnCalibrationExecute, "Calibration");
            ShowOptionWindowCommand = new ButtonCommand(ShowOptionWindowExecute, "ShowOptionWindow");
            DicomMeasureMenusViewModel = new DicomMeasureMenusViewModel();
            AnnotationMenusViewModel = new AnnotationMenusViewModel();
            _dicomStandardLineToolItem = new DicomStandardLineToolItem();
            _dicomMeasureManager.IsActiveChanged += OnIsActiveChanged;
            _dicomMeasureManager.CurrentDicomToolItemChanged += OnCurrentDicomToolItemChanged;
            _dicomMeasureManager.StandardLine.IsNeedSetPixelSpacingChanged += OnIsNeedSetPixelSpacingChanged;
        }

        private void OnIsActiveChanged(object sender, EventArgs e)
        {
            IsActive = _dicomMeasureManager.IsActive;
        }

        protected virtual void OnExecuteClickToStart(object o)
        {
            ClickToStart.IsVisible = false;
            _dicomMeasureManager.IsMeasureRunning = true;
            // While pixel spacing is still needed, only the standard line is offered; otherwise
            // the setter selects the first measure tool in the list.
            IsOnlyStandardLineEnabled = _dicomMeasureManager.StandardLine.IsNeedSetPixelSpacing;
        }

        private void OnCalibrationExecute(object obj)
        {
            _dicomMeasureManager.CurrentDicomToolItem = _dicomStandardLineToolItem;
        }

        private void OnCurrentDicomToolItemChanged(object sender, EventArgs e)
        {
        }

        private void ShowOptionWindowExecute(object obj)
        {
            _uiManager.ShowPageAsync<IOptionSettingWindowViewModel>(new OptionSettingWindowViewModel(), false, true);
        }

        private void OnIsNeedSetPixelSpacingChanged(object sender, EventArgs e)
        {
            // Mirrors the flag on every change event; the false branch reselects the first measure
            // tool even if another one had been picked.
            if (_dicomMeasureManager.StandardLine.IsNeedSetPixelSpacing)
            {
                IsOnlyStandardLineEnabled = true;
            }
            else
            {
                IsOnlyStandardLineEnabled = false;
            }
        }

        protected override void DoDispose()
        {
            if (_dicomMeasureManager != null)
            {
                _dicomMeasureManager.IsActiveChanged -= OnIsActiveChanged;
                _dicomMeasureManager.CurrentDicomToolItemChanged -= OnCurrentDicomToolItemChanged;
                _dicomMeasureManager.StandardLine.IsNeedSetPixelSpacingChanged -= OnIsNeedSetPixelSpacingChanged;
                // Clearing the current tool item on disposal leaves the manager with no active
                // tool after this menu goes away.
                _dicomMeasureManager.CurrentDicomToolItem = null;
            }
            base.DoDispose();
        }
    }
}
