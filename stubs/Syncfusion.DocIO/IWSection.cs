// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A section: page setup, header, footer and body.
    /// </summary>
    public interface IWSection : IEntity
    {
        /// <summary>
        /// Page size, margins and numbering.
        /// </summary>
        WPageSetup PageSetup { get; }

        /// <summary>
        /// Header and footer.
        /// </summary>
        WHeadersFooters HeadersFooters { get; }

        /// <summary>
        /// The body.
        /// </summary>
        WTextBody Body { get; }

        /// <summary>
        /// Appends an empty paragraph to the body.
        /// </summary>
        IWParagraph AddParagraph();
    }
}
