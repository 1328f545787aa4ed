/*
 * Abstract base for a menu entry that wraps one measure tool item, fixed at construction, and
 * carries an Explain text that notifies on every assignment, even an unchanged one.
 */
using DicomDisplayPlugin.Managers.DicomMeasure;
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Areas
{
    public abstract class DicomMeasureItemViewModel:ViewModel
    {
        private string _explain;

        public string Explain
        {
            get { return _explain; }
            set
            {
                _explain = value;
                OnPropertyChanged(() => Explain);
            }
        }

        public DicomMeasureToolItem DicomMeasureItem { get; }

        protected DicomMeasureItemViewModel(DicomMeasureToolItem dicomMeasureItem)
        {
            DicomMeasureItem = dicomMeasureItem;
        }
    }
}
