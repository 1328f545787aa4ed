// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// Font substitution of a document.
    /// </summary>
    public class FontSettings
    {
        /// <summary>
        /// Asks for a font to use in place of a missing one when the document is laid out; the
        /// .docx written here names its own fonts, so nothing raises it.
        /// </summary>
        public event SubstituteFontEventHandler SubstituteFont;
    }
}
