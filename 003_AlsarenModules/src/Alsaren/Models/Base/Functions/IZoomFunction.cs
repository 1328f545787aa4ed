using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// The zoom function of an image.
    /// </summary>
    public interface IZoomFunction : IFunction
    {
        /// <summary>True while the image is zoomed.</summary>
        bool Running { get; }

        /// <summary>The area before zooming and the zoomed area shown for <paramref name="area"/>.</summary>
        void GetVisualAreas(IVisualArea area, out IVisualArea originalArea, out IVisualArea zoomedArea);
    }
}
