/*
 * Holds a label's margin and an index for binding; Margin raises a change notification only when a
 * different Thickness is assigned, while Index is a plain property with no notification.
 */
using System.Windows;
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels
{
    public class AILabelViewModel : ViewModel
    {
        private Thickness _margin = new Thickness(0, 0, 0, 0);
        public Thickness Margin
        {
            get
            {
                return _margin;
            }
            set
            {
                if (_margin != value)
                {
                    _margin = value;
                    OnPropertyChanged(() => Margin);
                }
            }
        }

        public int Index { get; set; }
    }
}
