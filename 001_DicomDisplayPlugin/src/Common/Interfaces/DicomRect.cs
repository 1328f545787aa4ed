/*
 * Holds a mutable rectangle as an origin plus a size, stored as doubles. Left, Top, Right and
 * Bottom are derived from those four fields and have no setters.
 */
namespace DicomDisplayPlugin.Common.Interfaces
{
    public class DicomRect
    {
        private double _x;
        private double _y;
        private double _width;
        private double _height;

        public DicomRect(double x,double y, double width,double height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
            
        }

        public  double X
        {
            get { return _x; }
            set { _x = value; }
        }

        public  double Y
        {
            get { return _y; }
            set{ _y = value; }
        }

        public  double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public  double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Left and Top are read-only aliases of X and Y.
        /// </summary>
        public  double Left
        {
            get { return _x; }
        }

        public  double Top
        {
            get { return _y; }
        }

        /// <summary>
        /// Right and Bottom are computed on each read, so they follow later changes to X, Y, Width
        /// or Height. For example, X=10 and Width=5 give Right=15. Width and Height are not
        /// checked, so a negative Width gives a Right smaller than Left.
        /// </summary>
        public  double Right
        {
            get { return _x + _width; }
        }

        public  double Bottom
        {
            get { return _y + _height; }
        }
    }
}
