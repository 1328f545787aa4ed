// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// The glyph of a check box state: a character and its font.
    /// </summary>
    public class CheckBoxState
    {
        /// <summary>
        /// Font of the glyph.
        /// </summary>
        public string Font { get; set; }

        /// <summary>
        /// The glyph.
        /// </summary>
        public string Value { get; set; }
    }
}
