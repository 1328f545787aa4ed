/*
 * Follows the current measure item for an eraser view, as long as that item is a
 * DicomMeasureEraserFeature, and exposes its pointer position and selection state for binding.
 * Setting IsActive to true attaches point and value handlers to that feature and setting it to
 * false detaches them, while IsVisible follows IsActive. DoDispose deactivates first so that the
 * setter does the detaching.
 */
using System;
using System.Linq.Expressions;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels
{
    /// <summary>
    /// 橡皮工具
    /// </summary>
    public class DicomEraserViewModel : ViewModel
    {
        private bool _isActive;
        readonly IDicomMeasureManager _dicomMeasureManager;

        /// <summary>
        /// Starts at (0, 0) until the first point event arrives.
        /// </summary>
        private MeasureDicomPoint _mouseLocation = new MeasureDicomPoint(0, 0);
        private bool _isSelected;
        public MeasureDicomPoint MouseLocation
        {
            get
            {
                return _mouseLocation;
            }
            set
            {
                _mouseLocation = value;
                OnPropertyChanged(() => MouseLocation);
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Notifies only on an actual change, so repeated ValueChanged events with the same
                // selection stay silent.
                if (_isSelected!=value)
                {
                    _isSelected = value;
                    OnPropertyChanged(()=>IsSelected);
                }
            }
        }
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                if (_isActive!=value)
                {
                    _isActive = value;
                    if (_dicomMeasureManager.CurrentAuxiliaryItem!=null)
                    {
                        // Handlers are attached only when the current item is an eraser feature;
                        // for any other item type, activation just changes the flag and
                        // visibility.
                        if (_dicomMeasureManager.CurrentAuxiliaryItem is DicomMeasureEraserFeature feature)
                        {
                            if (_isActive)
                            {
                                feature.MeasureDicomPointChanged += OnMeasureDicomPointChanged;
                                feature.ValueChanged += Feature_ValueChanged;
                            }
                            else
                            {
                                feature.MeasureDicomPointChanged -= OnMeasureDicomPointChanged;
                                feature.ValueChanged -= Feature_ValueChanged;
                            }
                        }
                        
                    }
                    IsVisible = _isActive;
                    OnPropertyChanged(()=>IsActive);
                }
            }
        }

        private void Feature_ValueChanged(object sender, EventArgs e)
        {
            // Reads the state from the sender rather than from the manager; a sender of any other
            // type is ignored.
            var feature = sender as DicomMeasureEraserFeature;
            if (feature != null) IsSelected = feature.IsSelected;
        }

        #region ctor
        public DicomEraserViewModel()
        {
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
        }
        #endregion

        private void OnMeasureDicomPointChanged(object sender, MeasureDicomPoint e)
        {
            MouseLocation = e;
        }

        protected override void DoDispose()
        {
            // Going through the setter runs its unsubscribe branch when the view model was active;
            // when it is already inactive the setter does nothing.
            IsActive = false;
            if (_dicomMeasureManager?.CurrentAuxiliaryItem != null)
            {
               _dicomMeasureManager.CurrentAuxiliaryItem.MeasureDicomPointChanged -= OnMeasureDicomPointChanged;
            }
            base.DoDispose();
        }
    }
}
