// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A node of the document tree.
    /// </summary>
    public interface IEntity
    {
        /// <summary>
        /// The node holding this one, or null.
        /// </summary>
        Entity Owner { get; }
    }
}
