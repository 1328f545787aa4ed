// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// The header and footer of a section.
    /// </summary>
    public class WHeadersFooters
    {
        internal WHeadersFooters(WSection section)
        {
            Header = new HeaderFooter { Owner = section };
            Footer = new HeaderFooter { Owner = section };
        }

        /// <summary>
        /// The header of every page.
        /// </summary>
        public HeaderFooter Header { get; }

        /// <summary>
        /// The footer of every page.
        /// </summary>
        public HeaderFooter Footer { get; }
    }
}
