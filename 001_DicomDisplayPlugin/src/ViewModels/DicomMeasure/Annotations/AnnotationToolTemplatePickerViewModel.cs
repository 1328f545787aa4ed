/*
 * Offers three stroke-thickness presets and twelve border colours and applies the chosen ones to
 * the active tool entry. Assigning ActiveToolItem resets both selections to their first entries,
 * thickness 1 and "#FF0000", and pushes them to the new tool. After that, each selection change is
 * pushed only to the active tool. The picker starts hidden.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{
    public class AnnotationToolTemplatePickerViewModel : ViewModel
    {
        private AnnotationToolItemTemplateViewModel _selectedBorderItem;
        private AnnotationToolItemTemplateViewModel _selectedThicknessItem;
        private AnnotationToolItemViewModel _activeToolItem;

        public AnnotationToolItemTemplateViewModel SelectedBorderItem
        {
            get { return _selectedBorderItem; }
            set
            {
                if (_selectedBorderItem != value)
                {
                    _selectedBorderItem = value;
                    // Fill is read from the new value, so null must not be assigned while a tool
                    // is active.
                    if (_activeToolItem != null)
                    {
                        _activeToolItem.BorderColor = _selectedBorderItem.Fill;
                    }
                    OnPropertyChanged(()=> SelectedBorderItem);
                }
            }
        }

        public AnnotationToolItemTemplateViewModel SelectedThicknessItem
        {
            get { return _selectedThicknessItem; }
            set
            {
                if (_selectedThicknessItem != value)
                {
                    _selectedThicknessItem = value;
                    if (_activeToolItem != null)
                    {
                        // Thickness is read from the new value, so null must not be assigned while
                        // a tool is active.
                        _activeToolItem.Thickness = _selectedThicknessItem.Thickness;
                    }
                    OnPropertyChanged(()=> SelectedThicknessItem);
                }
            }
        }

        public AnnotationToolItemViewModel ActiveToolItem
        {
            get { return _activeToolItem; }
            set
            {
                // No equality guard and no change notification; assigning null still resets both
                // selections.
                _activeToolItem = value;
                // The lists are filled in the constructor, so First has entries unless they were
                // cleared. With the new tool already stored, the selection setters push to it when
                // the first entries are not already selected.
                SelectedThicknessItem = ThicknessItems.First();
                SelectedBorderItem = BorderColorItems.First();
                if (_activeToolItem != null)
                {
                    // If the first entries were already selected, the setters' guards skipped the
                    // push, so the values are applied to the new tool here.
                    _activeToolItem.Thickness = _selectedThicknessItem.Thickness;
                    _activeToolItem.BorderColor = _selectedBorderItem.Fill;
                }
            }
        }

        public ObservableCollection<AnnotationToolItemTemplateViewModel> BorderColorItems { get; }
        public ObservableCollection<AnnotationToolItemTemplateViewModel> ThicknessItems { get; }

        public AnnotationToolTemplatePickerViewModel()
        {
            IsVisible = false;
            BorderColorItems = new ObservableCollection<AnnotationToolItemTemplateViewModel>();
            ThicknessItems = new ObservableCollection<AnnotationToolItemTemplateViewModel>();
            InitializeData();
        }

        private void InitializeData()
        {
            // Width and Height only size the preview; Thickness is what reaches the tool. The 1, 2
            // and 5 presets draw 12 x 5, 16 x 8 and 20 x 10.
            ThicknessItems.Add(new AnnotationToolItemTemplateViewModel{Height = 5, Width = 12,Thickness = 1,Fill = "#000000"});
            ThicknessItems.Add(new AnnotationToolItemTemplateViewModel { Height = 8, Width = 16 , Thickness = 2 , Fill = "#000000"});
            ThicknessItems.Add(new AnnotationToolItemTemplateViewModel { Height = 10, Width = 20, Thickness = 5,Fill = "#000000" });
            // List order is display order, and the first entry is the colour every newly activated
            // tool receives.
            var colors = new List<string>
            {
                "#FF0000",
                "#000000",
                "#FFFF00",
                "#228B22",
                "#0000FF",
                "#FFFFFF",
                "#696969",
                "#87CEFA",
                "#A020F0",
                "#FFA500",
                "#00FF7F",
                "#FFF68F",
            };

            foreach (var color in colors)
            {
                BorderColorItems.Add(new AnnotationToolItemTemplateViewModel { Fill = color });
            }
        }
    }
}
