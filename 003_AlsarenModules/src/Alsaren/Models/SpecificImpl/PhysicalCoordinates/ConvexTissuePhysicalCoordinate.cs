using System.Windows;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    /// <summary>
    /// Physical coordinates of a convex probe's fan-shaped image.
    /// </summary>
    public abstract class ConvexTissuePhysicalCoordinate : IPhysicalCoordinate
    {
        /// <summary>The physical width of the area.</summary>
        public abstract double Width { get; }

        /// <summary>Distance from the fan's apex to the start of the image.</summary>
        public abstract double ZeroRadius { get; }

        /// <summary>Logical point to physical point.</summary>
        public abstract Point Convert(Point logicalPoint);
    }
}
