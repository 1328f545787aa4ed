namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// An element laying images bound to a tag out in a grid of columns.
    /// </summary>
    public interface IInputImageListElement : IElement
    {
        /// <summary>
        /// Number of columns.
        /// </summary>
        int Column { get; set; }

        /// <summary>
        /// Whether the cells are spaced apart.
        /// </summary>
        bool HasGap { get; set; }

        /// <summary>
        /// Whether each image gets a border.
        /// </summary>
        bool HasImageBorder { get; set; }

        /// <summary>
        /// Whether the images keep a transparent background instead of black.
        /// </summary>
        bool TransparentBackground { get; set; }
    }
}
