using System.Windows;

namespace Alsaren.Models.Base.ViewPorts
{
    /// <summary>
    /// The rectangular outline of a linear probe's image.
    /// </summary>
    public class LinearBoundary : ImageBoundary
    {
        /// <summary>Makes the outline.</summary>
        public LinearBoundary(Point topLeft, Point bottomRight)
            : base(topLeft, bottomRight)
        {
        }
    }
}
