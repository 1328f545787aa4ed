/*
 * Bindable preset shown in the template picker. Fill is a colour string, Thickness is the stroke
 * value handed to tools, and Width and Height size the thickness preview. Colour presets set only
 * Fill, while thickness presets set all four. Each setter raises a change notification even when
 * the value is the same.
 */
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{
    public class AnnotationToolItemTemplateViewModel : ViewModel
    {
        private string _fill;
        private double _thickness;
        private double _width;
        private double _height;

        public string Fill
        {
            get { return _fill; }
            set
            {
                _fill = value;
                OnPropertyChanged(()=> Fill);
            }
        }

        public double Thickness
        {
            get { return _thickness; }
            set
            {
                _thickness = value;
                OnPropertyChanged(()=> Thickness);
            }
        }

        public double Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged(()=> Width);
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnPropertyChanged(()=> Height);
            }
        }
    }
}
