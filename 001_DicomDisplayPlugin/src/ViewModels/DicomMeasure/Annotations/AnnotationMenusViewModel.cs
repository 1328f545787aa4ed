/*
 * Builds the annotation toolbar and keeps its selection in step with the measure manager's current
 * tool. InitData wraps each tool item the manager offers in the view model for its type. Setting
 * SelectedToolItem pushes the wrapped tool to the manager's CurrentDicomToolItem. The manager's
 * CurrentDicomToolItemChanged event pulls the matching entry back. It also owns the template
 * picker for stroke and color choices.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.ToolItems;
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{
    public class AnnotationMenusViewModel: ViewModel
    {
        private readonly IDicomMeasureManager _dicomMeasureManager;
        private AnnotationToolItemViewModel _selectedToolItem;
        public ObservableCollection<AnnotationToolItemViewModel> ToolItems { get; }
        public AnnotationToolTemplatePickerViewModel TemplatePicker { get; }

        public AnnotationToolItemViewModel SelectedToolItem
        {
            get { return _selectedToolItem; }
            set
            {
                // The guard means re-selecting the same entry neither notifies nor touches the
                // manager.
                if (_selectedToolItem != value)
                {
                    _selectedToolItem = value;
                    // A null selection clears the manager's current tool.
                    _dicomMeasureManager.CurrentDicomToolItem = value?.ToolItem;
                    OnPropertyChanged(()=> SelectedToolItem);
                }
            }
        }

        public AnnotationMenusViewModel()
        {
            ToolItems = new ObservableCollection<AnnotationToolItemViewModel>();
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            // ToolItems is filled before the change handler is attached, so the handler always has
            // entries to match.
            InitData();
            _dicomMeasureManager.CurrentDicomToolItemChanged += OnCurrentDicomToolItemChanged;
            TemplatePicker = new AnnotationToolTemplatePickerViewModel();
        }

        private void OnCurrentDicomToolItemChanged(object sender , EventArgs e)
        {
            // If the manager raises its change event in response to the setter, this handler
            // writes the backing field and not the setter, so the exchange does not loop. A tool
            // with no matching entry, or a null tool, leaves the selection null.
            var toolItem = ToolItems.FirstOrDefault(v => v.ToolItem == _dicomMeasureManager.CurrentDicomToolItem);
            _selectedToolItem = toolItem;
            OnPropertyChanged(()=> SelectedToolItem);
        }

        private void InitData()
        {
            foreach (var toolItem in _dicomMeasureManager.AnnotationToollItems)
            {
                // Tool items of any other type are skipped, so they never appear in ToolItems and
                // cannot be selected from this menu.
                switch (toolItem)
                {
                    case AnnotationEllipseToolItem ellipse:
                        ToolItems.Add(new AnnotationEllipseToolItemViewModel(ellipse));
                        break;
                    case AnnotationArrowToolItem arrow:
                        ToolItems.Add(new AnnotationArrowToolItemViewModel(arrow));
                        break;
                    case AnnotationTextToolItem text:
                        ToolItems.Add(new AnnotationTextToolItemViewModel(text));
                        break;
                    case AnnotationEraserToolItem eraser:
                        ToolItems.Add(new AnnotationEraserToolItemViewModel(eraser));
                        break;
                }
            }
        }

        protected override void DoDispose()
        {
            _dicomMeasureManager.CurrentDicomToolItemChanged -= OnCurrentDicomToolItemChanged;
            base.DoDispose();
        }
    }
}
