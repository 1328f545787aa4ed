/*
 * Base for toolbar entries that each wrap one IAnnotationToolItem. ToolItemIcon and Explain are
 * display values that notify bindings. Thickness and BorderColor write through: a changed value is
 * stored and pushed to the wrapped tool, but no property change is raised.
 */
using System;
using System.Linq.Expressions;
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{
    public abstract class  AnnotationToolItemViewModel: ViewModel
    {
        private double _thickness;
        private string _borderColor;
        private byte[] _toolItemIcon;
        private string _explain;

        public IAnnotationToolItem ToolItem { get; }

        public byte[] ToolItemIcon
        {
            get { return _toolItemIcon; }
            set
            {
                _toolItemIcon = value;
                OnPropertyChanged(()=> ToolItemIcon);
            }
        }

        public string Explain
        {
            get { return _explain; }
            set
            {
                _explain = value;
                OnPropertyChanged(()=> Explain);
            }
        }

        public double Thickness
        {
            get { return _thickness; }
            set
            {
                // Differences of 0.01 or less are ignored. For example, 1.0 to 1.005 keeps 1.0 and
                // leaves the tool alone. Because the field starts at 0, setting 0 never reaches
                // the tool.
                if(Math.Abs(_thickness-value) > 0.01)
                {
                    _thickness = value;
                    ToolItem.StrokeThickness = _thickness;
                }
            }
        }

        public string BorderColor
        {
            get { return _borderColor; }
            set
            {
                // String inequality is ordinal and case-sensitive, so "#ff0000" after "#FF0000"
                // counts as a change and is pushed.
                if (_borderColor != value)
                {
                    _borderColor = value;
                    ToolItem.BorderStroke = _borderColor;
                }
            }
        }

        /// <summary>
        /// The setters dereference ToolItem, so a null feature fails on the first Thickness or
        /// BorderColor change.
        /// </summary>
        protected AnnotationToolItemViewModel(IAnnotationToolItem feature) 
        {
            ToolItem = feature;
        }
    }
}
