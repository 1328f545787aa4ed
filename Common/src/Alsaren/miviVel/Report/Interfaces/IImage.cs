namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// An element showing a picture at a size.
    /// </summary>
    public interface IImage : IElement
    {
        /// <summary>
        /// Width in points.
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Height in points.
        /// </summary>
        double Height { get; set; }
    }
}
