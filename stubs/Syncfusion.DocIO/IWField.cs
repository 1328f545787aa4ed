// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using Syncfusion.DocIO;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A field, shown with the format of a text range.
    /// </summary>
    public interface IWField : IWTextRange
    {
        /// <summary>
        /// Kind of field.
        /// </summary>
        FieldType FieldType { get; }
    }
}
