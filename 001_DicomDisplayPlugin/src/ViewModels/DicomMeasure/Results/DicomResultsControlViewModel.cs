/*
 * Keeps an observable list of result nodes in step with the measure manager's result changes while
 * active. Turning IsActive on subscribes to the manager's results-changed event. Turning it off
 * clears the list on the main dispatcher and unsubscribes. Each change removes and disposes the
 * nodes whose feature matches a removed result, then appends a new node for each added result.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Results
{
    public class DicomResultsControlViewModel : ViewModel
    {
        readonly IDicomMeasureManager _dicomMeasureManager;
        readonly IUiManager _uiManager;
        #region Fields

        private double _fontSize;
        private bool _isActive;

        public double FontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    OnPropertyChanged(() => FontSize);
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
                    if (_isActive)
                    {
                        _dicomMeasureManager.DicomOnMeasuredResultsChanged += OnMeasuredResultsChanged;
                    }
                    else
                    {
                        // The clear is run synchronously through the main dispatcher before the
                        // handler is detached.
                        _uiManager.MainDispatcher.Invoke(()=>
                        {
                            ResultsInFetus.Clear();
                        });
                        _dicomMeasureManager.DicomOnMeasuredResultsChanged -= OnMeasuredResultsChanged;
                    }
                }
            }
        }
        public ObservableCollection<DicomFeatureNodeViewModel> ResultsInFetus { get; private set; }

        #endregion
        #region Constructors

        /// <summary>
        /// 初始化<see cref="DicomResultsControlViewModel" />.
        /// </summary>
        public DicomResultsControlViewModel()
        {
            // Starts at 18; the setter notifies only on an actual change.
            FontSize = 18;
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            ResultsInFetus = new ObservableCollection<DicomFeatureNodeViewModel>();
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
        }
        #endregion

        private void OnMeasuredResultsChanged(object sender,
            Alsaren.IUS.Common.Args.CollectionChangedArgs<ResultsNode> e)
        {
            if (e.RemovedItems != null)
            {
                _uiManager.MainDispatcher.Invoke(() =>
                {
                    foreach (var removedItem in e.RemovedItems)
                    {
                        // Matches nodes to removed results by feature reference; a removed result
                        // with no matching node is skipped.
                        var item = ResultsInFetus.FirstOrDefault(v => v.Feature == removedItem.DicomMeasureFeature);
                        if (item != null)
                        {
                            // Disposing the node detaches its handlers from the feature before it
                            // leaves the list.
                            item.Dispose();
                            ResultsInFetus.Remove(item);
                        }
                    }
                });
            }
            
            if (e.AddedItems != null)
            {
                foreach (var addedItem in e.AddedItems)
                {
                    // The result's BriefName serves as both Name and brief name. The node starts
                    // at level 0 and stays hidden until its feature reports an index.
                    ResultsInFetus.Add(new DicomFeatureNodeViewModel(addedItem.BriefName, addedItem.BriefName, addedItem.DicomMeasureFeature));
                }
            }
        }

        protected override void DoDispose()
        {
            ResultsInFetus.Clear();
            // Writes the field directly, bypassing the setter, and unsubscribes explicitly just
            // below.
            _isActive = false;
            if (_dicomMeasureManager!=null)
            {
                _dicomMeasureManager.DicomOnMeasuredResultsChanged -= OnMeasuredResultsChanged;
            }
            base.DoDispose();
        }
    }
}
