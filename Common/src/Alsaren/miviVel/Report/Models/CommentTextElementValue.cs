namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// One entry of a comment value: its text and how it is written.
    /// </summary>
    public class CommentTextElementValue : TextElementValue
    {
        /// <summary>
        /// The given text.
        /// </summary>
        public CommentTextElementValue(string value) : base(value)
        {
        }

        /// <summary>
        /// Whether the entry is a title (bold and underlined).
        /// </summary>
        public bool IsTitie { get; set; }

        /// <summary>
        /// Bold.
        /// </summary>
        public bool IsBold { get; set; }

        /// <summary>
        /// Underlined.
        /// </summary>
        public bool IsUnderline { get; set; }

        /// <summary>
        /// Italic.
        /// </summary>
        public bool IsItalic { get; set; }

        /// <summary>
        /// Whether the next entry stays on the same line.
        /// </summary>
        public bool IsNoWrap { get; set; }
    }
}
