// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// Page margins in points.
    /// </summary>
    public class MarginsF
    {
        /// <summary>
        /// Margins given left, top, right, bottom.
        /// </summary>
        public MarginsF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// Left margin.
        /// </summary>
        public float Left { get; set; }

        /// <summary>
        /// Top margin.
        /// </summary>
        public float Top { get; set; }

        /// <summary>
        /// Right margin.
        /// </summary>
        public float Right { get; set; }

        /// <summary>
        /// Bottom margin.
        /// </summary>
        public float Bottom { get; set; }
    }
}
