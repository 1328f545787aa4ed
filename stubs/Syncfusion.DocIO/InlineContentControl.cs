// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A content control inside a paragraph; a check box holds its box as its first item.
    /// </summary>
    public class InlineContentControl : Entity, IInlineContentControl
    {
        internal InlineContentControl(ContentControlType type)
        {
            ParagraphItems = new EntityCollection(this);
            ContentControlProperties = new ContentControlProperties(type);
            if (type == ContentControlType.CheckBox)
            {
                ParagraphItems.Add(new WTextRange { Text = ContentControlProperties.UncheckedState.Value });
                ((WTextRange)ParagraphItems[0]).CharacterFormat.FontName = ContentControlProperties.UncheckedState.Font;
            }
        }

        /// <summary>
        /// The items the control holds.
        /// </summary>
        public EntityCollection ParagraphItems { get; }

        /// <summary>
        /// Its settings.
        /// </summary>
        public ContentControlProperties ContentControlProperties { get; }
    }
}
