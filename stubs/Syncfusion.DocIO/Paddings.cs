// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// Space inside table cells, in points.
    /// </summary>
    public class Paddings
    {
        /// <summary>
        /// Left.
        /// </summary>
        public float Left { get; set; } = 5.4f;

        /// <summary>
        /// Top.
        /// </summary>
        public float Top { get; set; }

        /// <summary>
        /// Right.
        /// </summary>
        public float Right { get; set; } = 5.4f;

        /// <summary>
        /// Bottom.
        /// </summary>
        public float Bottom { get; set; }

        /// <summary>
        /// Sets all four sides.
        /// </summary>
        public float All
        {
            set => Left = Top = Right = Bottom = value;
        }
    }
}
