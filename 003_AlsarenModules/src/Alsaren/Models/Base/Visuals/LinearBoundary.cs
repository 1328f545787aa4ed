using System.Windows;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// The rectangular outline of a linear probe's image.
    /// </summary>
    public class LinearBoundary
    {
        /// <summary>Makes the outline.</summary>
        public LinearBoundary(Rect bounds)
        {
            Bounds = bounds;
        }

        /// <summary>The outline.</summary>
        public Rect Bounds { get; private set; }
    }
}
