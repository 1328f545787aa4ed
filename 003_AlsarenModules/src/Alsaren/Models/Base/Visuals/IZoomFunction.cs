namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// The zoom function of an image.
    /// </summary>
    public interface IZoomFunction : IFunction
    {
    }
}
