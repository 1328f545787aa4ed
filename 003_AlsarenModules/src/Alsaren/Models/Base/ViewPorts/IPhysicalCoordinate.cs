using System.Windows;

namespace Alsaren.Models.Base.ViewPorts
{
    /// <summary>
    /// Physical coordinates of an area.
    /// </summary>
    public interface IPhysicalCoordinate
    {
        /// <summary>The physical width of the area.</summary>
        double Width { get; }

        /// <summary>Logical point to physical point.</summary>
        Point Convert(Point logicalPoint);
    }
}
