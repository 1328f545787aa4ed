using System.Windows;

namespace Alsaren.Models.Base.ViewPorts
{
    /// <summary>
    /// The outline of the image within an area, by its bounding corners.
    /// </summary>
    public class ImageBoundary
    {
        /// <summary>Makes the outline.</summary>
        public ImageBoundary(Point topLeft, Point bottomRight)
        {
            TopLeft = topLeft;
            BottomRight = bottomRight;
        }

        /// <summary>The upper left corner.</summary>
        public Point TopLeft { get; private set; }

        /// <summary>The lower right corner.</summary>
        public Point BottomRight { get; private set; }
    }
}
