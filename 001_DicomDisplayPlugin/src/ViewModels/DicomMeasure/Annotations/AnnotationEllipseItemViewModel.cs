/*
 * Shape view model for an ellipse annotation that copies only the feature's border stroke and
 * stroke thickness. The rest of its state is handled by the base shape view model built around the
 * same feature.
 */
using System.Xml.Serialization;
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;
using Alsaren.IUS.Common.Utilities;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{
    public class AnnotationEllipseItemViewModel : AnnotationItemShapeViewModel
    {
        public AnnotationEllipseItemViewModel(AnnotationEllipseItemFeature feature)
            : base(feature)
        {
            BorderStroke = feature.BorderStroke;
            StrokeThickness = feature.StrokeThickness;
        } 
    }
}
