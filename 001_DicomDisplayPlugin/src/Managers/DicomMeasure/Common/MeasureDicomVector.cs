/*
 * Plain 2-D vector of doubles with a length and a signed angle between two vectors. Its fields are
 * internal, so AngleBetween reads them directly.
 */
using System;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Common
{
    public struct MeasureDicomVector
    {
        internal double _x;
        internal double _y;

        public double X
        {
            get
            {
                return _x;
            }

            set
            {
                _x = value;
            }
        }
        public double Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }
        public MeasureDicomVector(double x, double y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        /// dot holds the z term of the cross product and sum holds the dot product, so Atan2 gives
        /// the signed angle from vector1 to vector2 in degrees, in (-180, 180]. For example, (1,0)
        /// to (0,1) gives Atan2(1, 0) = 90, and the reverse order gives -90.
        /// </summary>
        public static double AngleBetween(MeasureDicomVector vector1, MeasureDicomVector vector2)
        {
            double dot = vector1._x * vector2._y - vector2._x * vector1._y;
            double sum = vector1._x * vector2._x + vector1._y * vector2._y;

            return Math.Atan2(dot, sum) * 180 / Math.PI;
        }

        /// <summary>
        /// Length
        /// </summary>
        public double Length
        {
            get
            {
                return Math.Sqrt((_x * _x) + (_y * _y));
            }
        }
    }
}
