/*
 * Builds the list of measure-tool menu entries from the manager's tool items and keeps the
 * selected entry in step with the manager's current tool item in both directions. Selecting an
 * entry here writes its tool item to the manager. When the manager's current item changes
 * elsewhere, the handler finds the matching entry and updates the selection without writing back.
 * Deactivation clears the selection, and disposal unsubscribes from the manager.
 */
using System;
using System.Collections.ObjectModel;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using Alsaren.IUS.Common.Client.ViewModels;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Tools;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems;
using System.Linq;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Areas
{
    public class DicomMeasureMenusViewModel : ViewModel
    {
        private bool _isActive;
        private readonly IDicomMeasureManager _dicomMeasureManager;
        public ObservableCollection<DicomMeasureItemViewModel> DicomMeasureItemCollection { get; private set; }

        private DicomMeasureItemViewModel _selectedDicomMeasureItemViewModel;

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
                        // Going inactive clears the selection through the setter, which also sets
                        // the manager's current tool item to null.
                        SelectedDicomMeasureItemViewModel = null;
                    }
                    OnPropertyChanged(() => IsActive);
                }
            }
        }

        public DicomMeasureItemViewModel SelectedDicomMeasureItemViewModel
        {
            get => _selectedDicomMeasureItemViewModel;
            set
            {
                _selectedDicomMeasureItemViewModel = value;
                // A null selection clears the manager's current tool item rather than leaving the
                // previous one in place.
                _dicomMeasureManager.CurrentDicomToolItem = value?.DicomMeasureItem;
                OnPropertyChanged(() => SelectedDicomMeasureItemViewModel);
            }
        }

        public DicomMeasureMenusViewModel()
        {
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            // Removed again in DoDispose; while subscribed, the manager's event holds a reference
            // to this instance and keeps calling it.
            _dicomMeasureManager.CurrentDicomToolItemChanged += OnCurrentMearsureItemChanged;
            DicomMeasureItemCollection = new ObservableCollection<DicomMeasureItemViewModel>();
            // Each tool item gets the view model of the first type test it passes, so test order
            // matters if these types derive from one another. Items that match none of the five
            // types get no entry.
            foreach (var item in _dicomMeasureManager.DicomMeasureItems)
            {
                if (item is DicomStraightLineToolItem straightLineToolItem)
                {
                    DicomMeasureItemCollection.Add(new Tools.DicomStraightLineItemViewModel(straightLineToolItem));
                    continue;
                }
                if (item is DicomStandardLineToolItem standardLineToolItem)
                {
                    DicomMeasureItemCollection.Add(new Tools.DicomStandardLineItemViewModel(standardLineToolItem));
                    continue;
                }
                if (item is DicomAngleLineToolItem angleLineToolItem)
                {
                    DicomMeasureItemCollection.Add(new DicomAngleLineToolItemViewModel(angleLineToolItem));
                    continue;
                }
                if (item is DicomTraceLineToolItem lineToolItem)
                {
                    DicomMeasureItemCollection.Add(new DicomTraceLineToolItemViewModel(lineToolItem));
                    continue;
                }
                if (item is DicomTraceAreaToolItem areaToolItem)
                {
                    DicomMeasureItemCollection.Add(new DicomTraceAreaToolItemViewModel(areaToolItem));
                    continue;
                }
            }
        }

        private void OnCurrentMearsureItemChanged(object sender, EventArgs e)
        {
            var viewModel = DicomMeasureItemCollection.FirstOrDefault(v => v.DicomMeasureItem == _dicomMeasureManager.CurrentDicomToolItem);
            // Writes the field, not the setter, so the manager's value is not written back to the
            // manager. If no entry matches the current item, the selection becomes null.
            _selectedDicomMeasureItemViewModel = viewModel;
            OnPropertyChanged(() => SelectedDicomMeasureItemViewModel);
        }

        protected override void DoDispose()
        {
            _dicomMeasureManager.CurrentDicomToolItemChanged -= OnCurrentMearsureItemChanged;
            base.DoDispose();
        }
    }
}
