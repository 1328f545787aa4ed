// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using Syncfusion.DocIO;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A field (PAGE or NUMPAGES) whose value Word works out when the page is laid out.
    /// </summary>
    public class WField : WTextRange, IWField
    {
        /// <summary>
        /// Kind of field.
        /// </summary>
        public FieldType FieldType { get; internal set; }
    }
}
