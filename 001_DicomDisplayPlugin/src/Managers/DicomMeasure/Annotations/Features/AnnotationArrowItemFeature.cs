/*
 * An arrow annotation defined by two points, a stroke thickness and a stroke color, all of which
 * DicomAnnotationFeature handles; this type adds only cloning.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Features;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features
{
    public class AnnotationArrowItemFeature : DicomAnnotationFeature
    {
        /// <summary>
        /// Lets InClone build an empty instance and then set its properties.
        /// </summary>
        public AnnotationArrowItemFeature() : base()
        {
        }

        public AnnotationArrowItemFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint, double borderThickness, string borderStroke) : base(startPoint, endPoint, borderThickness, borderStroke)
        {
        }

        /// <summary>
        /// The clone keeps the same Id and copies InnerPoints into a new collection.
        /// </summary>
        protected override IDicomItemFeature InClone()
        {
            // StrokeThickness and BorderStroke are copied as well; the new collection holds the
            // same point entries, so adding or removing points on the clone leaves the original's
            // list unchanged.
            return new AnnotationArrowItemFeature()
            {
                Id = this.Id,
                StrokeThickness = StrokeThickness,
                BorderStroke = BorderStroke,
                InnerPoints = new ObservableCollection<MeasureDicomPoint>(InnerPoints),
            };
        }
    }
}
