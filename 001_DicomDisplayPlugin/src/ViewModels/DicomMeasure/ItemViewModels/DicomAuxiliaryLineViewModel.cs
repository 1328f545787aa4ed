/*
 * Mirrors the measure manager's current auxiliary item into bindable cursor, region and
 * mouse-position properties for an auxiliary line view. Setting IsActive to true copies the item's
 * cursor size, cursor type and visible-area region and attaches two handlers to it. After that,
 * point events update MouseLocation and value events refresh the cursor, auxiliary type and
 * region. Deactivation and DoDispose detach the same handlers, and IsVisible follows IsActive
 * throughout.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels
{
    /// <summary>
    /// viewmodel of dicomauxilineitemview
    /// </summary>
    public class DicomAuxiliaryLineViewModel : ViewModel
    {
        private MeasureDicomRect _region;


        #region CursorSize

        private int _cursorSize;

        #endregion

        #region CursorType

        private DicomCursorTypeEnum _cursorType;
        
       #endregion

        private bool _verticalMoveable;

        #region HorizontalMoveable

        private bool _horizontalMoveable;

        #endregion


        private bool _isActive;
        private MeasureDicomRect _currentVisualAreaRegion;
        readonly IDicomMeasureManager _dicomMeasureManager;

        /// <summary>
        /// Starts at (0, 0) so bindings have a location before the first point event arrives.
        /// </summary>
        private MeasureDicomPoint _mouseLocation = new MeasureDicomPoint(0, 0);
        /// <summary>
        /// Refreshed only in OnValueChanged and not on activation, so it keeps its previous value
        /// until the active item raises ValueChanged.
        /// </summary>
        private DicomAuxiliaryType _dicomAuxiliaryType;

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

        public DicomAuxiliaryType DicomAuxiliaryType
        {
            get { return _dicomAuxiliaryType; }
            set
            {
                _dicomAuxiliaryType = value;
                OnPropertyChanged(()=>DicomAuxiliaryType);
            }
        }
        public MeasureDicomRect Region
        {
            get
            {
                return _region;
            }
            set
            {
                _region = value;
                OnPropertyChanged(() => Region);
            }
        }
        /// <summary>
        ///     当为true时鼠标可以水平移动水平线
        /// </summary>
        public bool HorizontalMoveable
        {
            get
            {
                return _horizontalMoveable;
            }
            set { _horizontalMoveable = value;
                OnPropertyChanged(()=>HorizontalMoveable);
            }

        }


        /// <summary>
        ///     当为true时鼠标可以垂直移动垂直线
        /// </summary>
        public bool VerticalMoveable
        {
            get
            {
                return _verticalMoveable;
            }
            set
            {
                _verticalMoveable = value;
                OnPropertyChanged(()=>VerticalMoveable);
            }
        }

        public MeasureDicomRect CurrentVisualAreaRegion
        {
            get
            {
                return _currentVisualAreaRegion;
            }
            set
            {
                _currentVisualAreaRegion = value;
                OnPropertyChanged(() => CurrentVisualAreaRegion);
            }
        }
        public int CursorSize
        {
            get
            {
                return _cursorSize;
            }
            set
            {
                _cursorSize = value;
                OnPropertyChanged(()=>CursorSize);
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
                // The equality guard stops a repeated set of the same value from attaching the
                // handlers twice or raising a duplicate notification.
                if (_isActive!=value)
                {
                    _isActive = value;
                    // With no current auxiliary item, the flag and visibility still change, but
                    // nothing is copied or subscribed.
                    if (_dicomMeasureManager.CurrentAuxiliaryItem!=null)
                    {
                        if (_isActive)
                        {
                            // Takes a snapshot of the item's state at activation so the view is
                            // correct before any ValueChanged arrives; DicomAuxiliaryType is not
                            // part of this snapshot.
                            CursorSize = _dicomMeasureManager.CurrentAuxiliaryItem.CursorSize;
                            CursorType = _dicomMeasureManager.CurrentAuxiliaryItem.CursorType;
                            CurrentVisualAreaRegion = _dicomMeasureManager.CurrentAuxiliaryItem.CurrentVisualAreaRegion;
                            _dicomMeasureManager.CurrentAuxiliaryItem.MeasureDicomPointChanged += OnMeasureDicomPointChanged;
                            _dicomMeasureManager.CurrentAuxiliaryItem.ValueChanged += OnValueChanged;
                        }
                        else
                        {
                            // Detaches from whatever item is current at deactivation, so the
                            // handlers come off only if that is the same item they were attached
                            // to on activation.
                            _dicomMeasureManager.CurrentAuxiliaryItem.MeasureDicomPointChanged -= OnMeasureDicomPointChanged;
                            _dicomMeasureManager.CurrentAuxiliaryItem.ValueChanged -= OnValueChanged;
                        }
                        
                    }

                    // Visibility is tied to activation: an inactive view model is also hidden.
                    IsVisible = _isActive;
                    OnPropertyChanged(()=>IsActive);
                }
            }
        }

        public DicomCursorTypeEnum CursorType
        {
            get
            {
                return _cursorType;
            }
            set
            {
                _cursorType = value;
                OnPropertyChanged(()=>CursorType);
            }
        }

        #region ctor

        public DicomAuxiliaryLineViewModel()
        {
            // The manager is fetched once here and then used by IsActive, both handlers and
            // DoDispose.
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
        }
        #endregion
        /// <summary>
        /// Re-reads four values from the manager's current item rather than from sender, so it
        /// reflects whichever item the manager holds when the event fires.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            CursorSize = _dicomMeasureManager.CurrentAuxiliaryItem.CursorSize;
            CursorType = _dicomMeasureManager.CurrentAuxiliaryItem.CursorType;
            DicomAuxiliaryType = _dicomMeasureManager.CurrentAuxiliaryItem.AuxiliaryType;
            CurrentVisualAreaRegion = _dicomMeasureManager.CurrentAuxiliaryItem.CurrentVisualAreaRegion;
        }

        private void OnMeasureDicomPointChanged(object sender, MeasureDicomPoint e)
        {
            // Forwards each point from the active item as the new MouseLocation, raising a change
            // notification every time.
            MouseLocation = e;
        }
        protected override void DoDispose()
        {
            // The null-conditional check lets disposal go ahead when the manager lookup gave null
            // or no item is current.
            if (_dicomMeasureManager?.CurrentAuxiliaryItem != null)
            {
                _dicomMeasureManager.CurrentAuxiliaryItem.MeasureDicomPointChanged -= OnMeasureDicomPointChanged;
                _dicomMeasureManager.CurrentAuxiliaryItem.ValueChanged -= OnValueChanged;
            }
            base.DoDispose();
        }
    }
}
