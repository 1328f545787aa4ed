/*
 * Backs the standard-line calibration dialog. The constructor loads the unit, the last entered
 * length, the current pixel length and the enabled flag from the manager's standard line into
 * editable text and flags. Confirm validates the length and hands it to the manager with the unit
 * before closing, while Cancel closes directly. Both paths end in OnClosedRequest, which clears
 * the drawn standard line and may switch back to the first measure tool.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Alsaren.IUS.Common.Client.ViewModels;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Results
{
    public class MeasureDicomSettingViewModel : BasePageViewModel, IMeasureDicomSettingViewModel
    {
        #region Fields
        private readonly IDicomMeasureManager _dicomMeasureManager;
       
        private string _selectedLineUnit;
        private string _lineValue;
        private string _pixelLength;

        #region Radar tick

        private bool _isDisplayRadarTickBar;

        #endregion
        #endregion

        #region Properties

        public ButtonCommand SaveCommand { get; }

        public ButtonCommand CancelCommand { get; }
        /// <summary>
        /// Initializes a new instance of the <see cref="MeasureDicomSettingViewModel"/> class.
        /// To load the default viewmodel.
        /// </summary>
        public MeasureDicomSettingViewModel()
        {
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            SaveCommand = new ButtonCommand(OnSaveExecute, "Confirm");
            CancelCommand = new ButtonCommand(OnCloseExecute, "Cancel");

            // Unit choices are the enum names as text, so they match the string that
            // SelectedLineUnit gets from the same enum's ToString below.
            LineUnits = new List<string>()
            {
                MearsureUnit.cm.ToString(),
                MearsureUnit.mm.ToString(),
            };
            // Values become strings for editing; LineValue is parsed back on save, while
            // PixelLength is not read when saving.
            SelectedLineUnit = _dicomMeasureManager.StandardLine.MearsureUnit.ToString();
            LineValue = _dicomMeasureManager.StandardLine.LastInputPhysicsLength.ToString();
            PixelLength = _dicomMeasureManager.StandardLine.CurrentPixelLength.ToString();

            StandardLineEnabled = _dicomMeasureManager.StandardLine.Enabled;
        }

        public List<string> LineUnits
        {
            get;
        }

        public string LineValue
        {
            get
            {
                return _lineValue;
            }
            set
            {
                _lineValue = value;
                OnPropertyChanged(() => LineValue);
            }
        }

        public string SelectedLineUnit
        {
            get { return _selectedLineUnit; }
            set
            {
                _selectedLineUnit = value;
                OnPropertyChanged(() => SelectedLineUnit);
            }
        }

        public string PixelLength
        {
            get
            {
                return _pixelLength;
            }
            set
            {
                _pixelLength = value;
                OnPropertyChanged(() => PixelLength);
            }
        }

        public bool IsDisplayRadarTickBar
        {
            get
            {
                return _isDisplayRadarTickBar;
            }
            set
            {
                _isDisplayRadarTickBar = value;
                OnPropertyChanged(() => IsDisplayRadarTickBar);
            }
        }

        private bool _standardLineEnabled;
        public bool StandardLineEnabled
        {
            get { return _standardLineEnabled; }
            set
            {
                _standardLineEnabled = value;
                OnPropertyChanged(()=>StandardLineEnabled);
            }
        }
        #endregion

        #region Methods
        private void OnSaveExecute(object obj)
        {
            double inputValue;
            // Accepts only a positive number that parses in the current culture: "5" saves, while
            // "", "0", "-1" or "abc" show the hint and keep the dialog open.
            if (!string.IsNullOrEmpty(LineValue) && double.TryParse(LineValue, out inputValue) && inputValue > 0)
            {
                // The enabled flag is applied only on a valid save; Cancel leaves the manager's
                // flag unchanged.
                _dicomMeasureManager.StandardLine.Enabled = StandardLineEnabled;
                _dicomMeasureManager.SaveStandardLine(inputValue, SelectedLineUnit);
               
                OnClosedRequest();
            }
            else
            {
                AppManager.Instance.GetManager<IUiManager>().ShowHintMessage("InputValueWariningMessage");
            }
        }

       

        private void OnCloseExecute(object obj)
        {
            OnClosedRequest();
        }

        protected override void OnClosedRequest()
        {
            // Runs on both Confirm and Cancel, so the drawn standard line is cleared however the
            // dialog ends.
            _dicomMeasureManager.DicomFeaturesManager.ClearStandardLine();
            // When the standard line no longer needs pixel spacing, the current tool goes back to
            // the first measure item, or to null if that list is empty.
            if (_dicomMeasureManager.StandardLine.IsNeedSetPixelSpacing==false)
            {
                _dicomMeasureManager.CurrentDicomToolItem =
                    _dicomMeasureManager.DicomMeasureItems.FirstOrDefault();
            }
            base.OnClosedRequest();
        }
        #endregion

        
    }
}
