// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A content control inside a paragraph.
    /// </summary>
    public interface IInlineContentControl : IEntity
    {
        /// <summary>
        /// The items the control holds.
        /// </summary>
        EntityCollection ParagraphItems { get; }

        /// <summary>
        /// Its settings.
        /// </summary>
        ContentControlProperties ContentControlProperties { get; }
    }
}
