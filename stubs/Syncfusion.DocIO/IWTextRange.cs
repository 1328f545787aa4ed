// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A run of text in one format.
    /// </summary>
    public interface IWTextRange : IEntity
    {
        /// <summary>
        /// The text.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Its format.
        /// </summary>
        WCharacterFormat CharacterFormat { get; }
    }
}
