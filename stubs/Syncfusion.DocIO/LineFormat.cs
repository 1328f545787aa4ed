// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// The line of a shape.
    /// </summary>
    public class LineFormat
    {
        /// <summary>
        /// Dash style.
        /// </summary>
        public LineDashing DashStyle { get; set; }
    }
}
