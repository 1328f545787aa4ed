// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A drawn shape; only its line format is here.
    /// </summary>
    public class Shape : Entity
    {
        /// <summary>
        /// Its line.
        /// </summary>
        public LineFormat LineFormat { get; } = new LineFormat();
    }
}
