/*
 * A serializable image point whose subtraction operator gives the vector from the second point to
 * the first; for example, (5,3) minus (2,1) is (3,2).
 */
using System.Runtime.Serialization;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    [DataContract]
    public class MeasureDicomPoint
    {
        #region ctor
        public MeasureDicomPoint(double x, double y)
        {
            X = x;
            Y = y;
        } 
        #endregion

        #region Properties
        [DataMember]
        public double X { get; set; }
        [DataMember]
        public double Y { get; set; }

        #endregion

        #region override operator
        public static MeasureDicomVector operator -(MeasureDicomPoint point1, MeasureDicomPoint point2)
        {
            return new MeasureDicomVector(point1.X - point2.X, point1.Y - point2.Y);
        } 
        #endregion
    }
}
