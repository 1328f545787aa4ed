/*
 * Presents one measurement result as a row of text in a results list. The constructor subscribes
 * to three events on the feature, and these feed the displayed value, the index in the results and
 * the unit. The node stays hidden until an index arrives, and DoDispose detaches the same three
 * handlers.
 */
using System.Globalization;
using DicomDisplayPlugin.Manager;
using Alsaren.IUS.Common.Client.ViewModels;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Results
{
    public class DicomFeatureNodeViewModel : ViewModel
    {
        #region Fields

        private readonly IDicomMeasureManager _dicomMeasureManager;
        /// <summary>
        /// Handlers are attached in the constructor to the feature given there. The Feature setter
        /// only swaps this reference and does not move them, while DoDispose detaches from whatever
        /// this field holds at that time.
        /// </summary>
        private DicomMeasureFeature _feature;
        private bool _isExpanded;
        private string _briefName;
        private string _value;
        private string _displayMeasureUnit;
        private string _indexInResults;
        #endregion
        #region Properties

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            private set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    OnPropertyChanged(() => IsExpanded);
                }
            }
        }

        public DicomMeasureFeature Feature
        {
            get { return _feature; }
            set
            {
                _feature = value;
            }
        }
        /// <summary>
        /// Set once from the constructor, separately from DisplayBriefName, which can still be
        /// changed later.
        /// </summary>
        public string Name { get; private set; }

        public string DisplayBriefName
        {
            get
            {
                return _briefName;
            }
            set
            {
                _briefName = value;
                OnPropertyChanged(() => DisplayBriefName);
            }
        }

        public string DisplayValue
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged(() => DisplayValue);
            }
        }

        public string DisplayMeasureUnit
        {
            get
            {
                return _displayMeasureUnit;
            }
            set
            {
                // Raises a change only when the text differs, so repeated unit events with the
                // same unit stay silent.
                if (_displayMeasureUnit != value)
                {
                    _displayMeasureUnit = value;
                    OnPropertyChanged(() => DisplayMeasureUnit);
                }
            }
        }
        public string IndexInResults
        {
            get
            {
                return _indexInResults;
            }
            set
            {
                _indexInResults = value;
                OnPropertyChanged(() => IndexInResults);
            }
        }

        /// <summary>
        /// Nesting depth given at construction, 0 when the argument is omitted.
        /// </summary>
        internal int Level { get; private set; }
        #endregion
        #region Constructors


        /// <summary>
        /// Create an instance of DicomFeatureNodeViewModel.
        /// </summary>
        /// <param name="name">
        /// The name of the feature.
        /// </param>
        /// <param name="briefName">
        /// The brief name of the feature.
        /// </param>
        /// <param name="feature">
        /// The Model of this result.
        /// </param>
        /// <param name="level">
        /// The level of the node.
        /// </param>
        public DicomFeatureNodeViewModel(string name, string briefName, DicomMeasureFeature feature, int level = 0)
        {
            // Hidden from the start; OnIndexInResultsChanged is what makes the node visible.
            IsVisible = false;
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            Name = name;
            Level = level;
            _feature = feature;
            // feature must be non-null here, because it is dereferenced to subscribe.
            _feature.DicomResultValueChanged += OnResultValueChanged;
            _feature.IndexInResultsChanged += OnIndexInResultsChanged;
            _feature.ResultsUnitChanged += OnResultsUnitChanged;

            DisplayBriefName = briefName;
        }

        private void OnResultsUnitChanged(object sender, ObjectValueChangedArgs e)
        {
            // The unit arrives as an object and is shown through its ToString text.
            DisplayMeasureUnit = e.Value.ToString();
        }

        private void OnIndexInResultsChanged(object sender, DoubleValueChangedArgs e)
        {
            // Formats with the current culture, unlike the value, and the first index event also
            // reveals the node; for example, index 2 becomes "2".
            IndexInResults = e.Value.ToString();
            IsVisible = true;
        }

        private void OnResultValueChanged(object sender, DoubleValueChangedArgs e)
        {
            // Formatted with the invariant culture so the decimal separator is always a dot, e.g.
            // 3.25 becomes "3.25" whatever the system locale.
            DisplayValue =e.Value.ToString(CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(DisplayValue))
            {
                DisplayMeasureUnit = string.Empty;
            }
            else
            {
                // Falls back to the feature's own Unit only while no unit has been set, so a unit
                // from ResultsUnitChanged is not overwritten by later values.
                if (string.IsNullOrEmpty(DisplayMeasureUnit))
                {
                    DisplayMeasureUnit = _feature.Unit;
                }
            }
        }

        protected override void DoDispose()
        {
            // Covers a Feature that was set to null after construction.
            if (_feature!=null)
            {
                _feature.DicomResultValueChanged -= OnResultValueChanged;
                _feature.IndexInResultsChanged -= OnIndexInResultsChanged;
                _feature.ResultsUnitChanged -= OnResultsUnitChanged;
            }
            base.DoDispose();
        }

        #endregion
    }
}
