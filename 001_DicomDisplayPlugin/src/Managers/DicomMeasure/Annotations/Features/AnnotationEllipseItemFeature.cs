/*
 * An ellipse annotation whose two points, stroke thickness and color are handled by
 * DicomAnnotationFeature; the ellipse tool creates it with both points at the first click.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Features;
using System.Collections.ObjectModel;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features
{
    public class AnnotationEllipseItemFeature : DicomAnnotationFeature
    {
        public AnnotationEllipseItemFeature() : base()
        {
        }

        public AnnotationEllipseItemFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint, double borderThickness, string borderStroke) : base(startPoint, endPoint, borderThickness, borderStroke)
        {
        }

        /// <summary>
        /// The clone keeps the same Id and copies InnerPoints into a new collection; StrokeThickness and
        /// BorderStroke are copied.
        /// </summary>
        protected override IDicomItemFeature InClone()
        {
            // The collection is new but holds the same point entries, so adding or removing points
            // on the clone leaves the original's list unchanged.
            var cloneFeature = new AnnotationEllipseItemFeature()
            {
                Id = this.Id,
                StrokeThickness = StrokeThickness,
                BorderStroke = BorderStroke,
                InnerPoints = new ObservableCollection<MeasureDicomPoint>(InnerPoints),
            };
            return cloneFeature;
        }
    }
}
