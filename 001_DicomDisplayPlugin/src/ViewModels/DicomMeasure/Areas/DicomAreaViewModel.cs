/*
 * Holds the size and active state of a measuring area and pushes each change to the two child view
 * models it creates. Size changes also go to the feature manager, which it gets from the
 * application's manager registry. Width and Height reach all three targets, while IsActive reaches
 * only the two child view models. The children are built in the constructor, so the setters rely
 * on it having run.
 */
using System;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Areas
{
    public class DicomAreaViewModel : ViewModel
    {
        private double _width;
        private double _height;
        private bool _isActive;
        private readonly IDicomMeasureManager _dicomMeasureManager;

        public MearsureDicomAreaVisualViewModel MearsureDicomAreaVisualViewModel { get; }

        public MearsureDicomAreaViewModel MearsureDicomAreaViewModel { get; }
        
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                // Changes of 0.001 or less are ignored: with a width of 100, setting 100.0005 does
                // nothing, while setting 100.002 updates all three targets.
                if (Math.Abs(_width - value) > 0.001)
                {
                    _width = value;
                    MearsureDicomAreaVisualViewModel.Width = _width;
                    MearsureDicomAreaViewModel.Width= _width;
                    _dicomMeasureManager.DicomFeaturesManager.Width = _width;
                    OnPropertyChanged(() => Width);
                }
            }
        }


        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                // Same 0.001 tolerance as Width; a change that is ignored reaches neither the
                // children nor the manager.
                if (Math.Abs(_height - value) > 0.001)
                {
                    _height = value;
                    MearsureDicomAreaVisualViewModel.Height = _height;
                    MearsureDicomAreaViewModel.Height = _height;
                    _dicomMeasureManager.DicomFeaturesManager.Height = _height;
                    OnPropertyChanged(() => Height);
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
                if (_isActive != value)
                {
                    _isActive = value;
                    MearsureDicomAreaVisualViewModel.IsActive = _isActive;
                    MearsureDicomAreaViewModel.IsActive = _isActive;
                    OnPropertyChanged(() => IsActive);
                }

            }
        }

        public DicomAreaViewModel()
        {
            // The manager is looked up once, and every later size change writes into its
            // DicomFeaturesManager.
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            MearsureDicomAreaVisualViewModel = new MearsureDicomAreaVisualViewModel();
            MearsureDicomAreaViewModel = new MearsureDicomAreaViewModel();
        }
    }
}
