// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// Font, size, styles and colour of text.
    /// </summary>
    public class WCharacterFormat
    {
        /// <summary>
        /// Font family; null keeps the document's.
        /// </summary>
        public string FontName { get; set; }

        /// <summary>
        /// Size in points; null keeps the document's.
        /// </summary>
        public float? FontSize { get; set; }

        /// <summary>
        /// Bold.
        /// </summary>
        public bool Bold { get; set; }

        /// <summary>
        /// Italic.
        /// </summary>
        public bool Italic { get; set; }

        /// <summary>
        /// Underline.
        /// </summary>
        public UnderlineStyle UnderlineStyle { get; set; }

        /// <summary>
        /// Struck through.
        /// </summary>
        public bool Strikeout { get; set; }

        /// <summary>
        /// Text colour; Empty keeps the document's.
        /// </summary>
        public Color TextColor { get; set; }

        /// <summary>
        /// Language id of East Asian text (2052 is Simplified Chinese).
        /// </summary>
        public short LocaleIdFarEast { get; set; }
    }
}
