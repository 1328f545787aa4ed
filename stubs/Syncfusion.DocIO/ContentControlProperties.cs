// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// Settings of a content control: its type and, for a check box, its state and glyphs.
    /// </summary>
    public class ContentControlProperties
    {
        internal ContentControlProperties(ContentControlType type)
        {
            Type = type;
        }

        /// <summary>
        /// Type of the control.
        /// </summary>
        public ContentControlType Type { get; }

        /// <summary>
        /// Whether the check box is ticked.
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// Glyph of a ticked box.
        /// </summary>
        public CheckBoxState CheckedState { get; set; } = new CheckBoxState { Font = "MS Gothic", Value = "\u2612" };

        /// <summary>
        /// Glyph of an empty box.
        /// </summary>
        public CheckBoxState UncheckedState { get; set; } = new CheckBoxState { Font = "MS Gothic", Value = "\u2610" };
    }
}
