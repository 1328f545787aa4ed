/*
 * Two-point length measurement. The pixel distance between InnerPoints[0] and InnerPoints[1] is
 * turned into a physical length by the base class's pixel-spacing and unit rules. A handler on the
 * point collection raises DicomResultValueChanged with the new length on every change while the
 * collection holds at least two points. Dispose detaches that handler.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features
{
    [DataContract]
    public abstract class DicomLineFeature : DicomMeasureFeature
    {
        public override string Unit => GetMeasureUnit();

        /// <summary>
        /// The length uses only the first two points, and setting either one goes through the
        /// collection indexer, which triggers the handler below.
        /// </summary>
        public double PixelLength => (StartPoint - EndPoint).Length;

        public double PhysicalLength => GetPhysicalLengthByPixel(PixelLength);

        /// <summary>
        /// The base parameterless constructor leaves InnerPoints null, so no handler is attached
        /// here, and a collection assigned later through the property is not watched.
        /// </summary>
        protected DicomLineFeature()
        {
            if (InnerPoints != null)
            {
                InnerPoints.CollectionChanged += InnerPoints_CollectionChanged;
            }
        }

        protected DicomLineFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint) : base(startPoint, endPoint)
        {
            if (InnerPoints != null)
            {
                InnerPoints.CollectionChanged += InnerPoints_CollectionChanged;
            }
        }

        /// <summary>
        /// Reports the length recomputed with the current spacing and unit, then the unit text, in
        /// that order.
        /// </summary>
        public override void ReResultValue()
        {
            OnDicomResultValueChanged(new DoubleValueChangedArgs(PhysicalLength));
            OnResultsUnitChanged(Unit);
        }

        private void InnerPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<MeasureDicomPoint> points = sender as ObservableCollection<MeasureDicomPoint>;
            if (points != null && points.Count > 1)
            {
                OnDicomResultValueChanged(new DoubleValueChangedArgs(PhysicalLength));
            }
        }

        public override void Dispose()
        {
            if (InnerPoints != null)
            {
                InnerPoints.CollectionChanged -= InnerPoints_CollectionChanged;
            }
            base.Dispose();
        }
    }
}
