// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A paragraph of text ranges, fields, pictures and content controls.
    /// </summary>
    public interface IWParagraph : IEntity
    {
        /// <summary>
        /// Alignment, spacing and indent.
        /// </summary>
        WParagraphFormat ParagraphFormat { get; }

        /// <summary>
        /// Format of the paragraph mark.
        /// </summary>
        WCharacterFormat BreakCharacterFormat { get; }

        /// <summary>
        /// Appends a text range.
        /// </summary>
        IWTextRange AppendText(string text);

        /// <summary>
        /// Appends a field of the given type.
        /// </summary>
        IWField AppendField(string fieldName, FieldType fieldType);

        /// <summary>
        /// Appends a picture from its encoded bytes, sized as the image at 96 dots an inch.
        /// </summary>
        IWPicture AppendPicture(byte[] imageBytes);

        /// <summary>
        /// Appends a content control of the given type.
        /// </summary>
        IInlineContentControl AppendInlineContentControl(ContentControlType controlType);
    }
}
