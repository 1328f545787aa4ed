/*
 * Line feature with an empty brief name, built from a start and end point through the
 * DicomLineFeature constructor.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Features
{
    public class DicomStandardLineFeature : DicomLineFeature
    {
        public override string BriefName => "";
        public DicomStandardLineFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint) : base(startPoint, endPoint) { }
    }
}
