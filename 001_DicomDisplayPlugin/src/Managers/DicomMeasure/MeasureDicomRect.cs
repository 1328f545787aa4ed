/*
 * An axis-aligned rectangle stored as a top-left corner plus a size, with its edges derived from
 * those four values.
 */
using System;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    public class MeasureDicomRect
    {
        #region Fields

        private double _x;

        private double _y;

        private double _width;

        private double _height;

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the values as given without normalizing them, so a negative width or height puts
        /// Right to the left of X or Bottom above Y.
        /// </summary>
        public MeasureDicomRect(double x, double y, double width, double height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        /// <summary>
        /// Accepts two opposite corners in either order: (4,1) and (1,5) give X 1, Y 1, width 3 and
        /// height 4.
        /// </summary>
        public MeasureDicomRect(MeasureDicomPoint point1, MeasureDicomPoint point2)
        {
            _x = Math.Min(point1.X, point2.X);
            _y = Math.Min(point1.Y, point2.Y);
            _width = Math.Max(Math.Max(point1.X, point2.X) - _x, 0);
            _height = Math.Max(Math.Max(point1.Y, point2.Y) - _y, 0);
        }

        #endregion

        #region Public properties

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

        public double Width
        {
            get
            {
                return _width;
            }

            set
            {
                _width = value;
            }
        }

        public double Height
        {
            get
            {
                return _height;
            }

            set
            {
                _height = value;
            }
        }

        /// <summary>
        /// Right and Bottom are computed on each read, so setting X or Width moves them; for
        /// example, X 1 with width 3 gives Right 4.
        /// </summary>
        public double Left => _x;

        public double Top => _y;

        public double Right => _x + _width;

        public double Bottom => _y + _height;

        #endregion

    }
}
