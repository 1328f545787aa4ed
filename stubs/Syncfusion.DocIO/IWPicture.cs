// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using Syncfusion.DocIO;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A picture in a paragraph, sized in points.
    /// </summary>
    public interface IWPicture : IEntity
    {
        /// <summary>
        /// Width.
        /// </summary>
        float Width { get; set; }

        /// <summary>
        /// Height.
        /// </summary>
        float Height { get; set; }

        /// <summary>
        /// Horizontal alignment when floating.
        /// </summary>
        ShapeHorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Vertical alignment when floating.
        /// </summary>
        ShapeVerticalAlignment VerticalAlignment { get; set; }
    }
}
