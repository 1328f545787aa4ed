// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A section: page setup, header, footer and body; it starts on a new page.
    /// </summary>
    public class WSection : Entity, IWSection
    {
        /// <summary>
        /// An empty A4 section.
        /// </summary>
        public WSection()
        {
            PageSetup = new WPageSetup();
            HeadersFooters = new WHeadersFooters(this);
            Body = new WTextBody { Owner = this };
        }

        /// <summary>
        /// Page size, margins and numbering.
        /// </summary>
        public WPageSetup PageSetup { get; }

        /// <summary>
        /// Header and footer.
        /// </summary>
        public WHeadersFooters HeadersFooters { get; }

        /// <summary>
        /// The body.
        /// </summary>
        public WTextBody Body { get; }

        /// <summary>
        /// Appends an empty paragraph to the body.
        /// </summary>
        public IWParagraph AddParagraph()
        {
            return Body.AddParagraph();
        }
    }
}
