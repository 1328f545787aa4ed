namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    /// <summary>
    /// A vector of three doubles.
    /// </summary>
    public struct DVector3D
    {
        /// <summary>Makes the vector.</summary>
        public DVector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>First part.</summary>
        public double X { get; set; }

        /// <summary>Second part.</summary>
        public double Y { get; set; }

        /// <summary>Third part.</summary>
        public double Z { get; set; }
    }
}
