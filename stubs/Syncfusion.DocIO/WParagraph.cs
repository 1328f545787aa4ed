// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using System;
using System.Drawing;
using System.IO;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A paragraph of text ranges, fields, pictures and content controls.
    /// </summary>
    public class WParagraph : Entity, IWParagraph
    {
        /// <summary>
        /// An empty paragraph.
        /// </summary>
        public WParagraph()
        {
            ChildEntities = new EntityCollection(this);
        }

        /// <summary>
        /// Alignment, spacing and indent.
        /// </summary>
        public WParagraphFormat ParagraphFormat { get; } = new WParagraphFormat();

        /// <summary>
        /// Format of the paragraph mark.
        /// </summary>
        public WCharacterFormat BreakCharacterFormat { get; } = new WCharacterFormat();

        /// <summary>
        /// The items in order.
        /// </summary>
        public EntityCollection ChildEntities { get; }

        /// <summary>
        /// Appends a text range.
        /// </summary>
        public IWTextRange AppendText(string text)
        {
            return Append(new WTextRange { Text = text });
        }

        /// <summary>
        /// Appends a field of the given type.
        /// </summary>
        public IWField AppendField(string fieldName, FieldType fieldType)
        {
            return Append(new WField { Text = fieldName, FieldType = fieldType });
        }

        /// <summary>
        /// Appends a picture from its encoded bytes, sized as the image at 96 dots an inch.
        /// </summary>
        public IWPicture AppendPicture(byte[] imageBytes)
        {
            var picture = new WPicture { ImageBytes = imageBytes };
            try
            {
                using (var image = Image.FromStream(new MemoryStream(imageBytes)))
                {
                    picture.Width = image.Width * 0.75f;
                    picture.Height = image.Height * 0.75f;
                }
            }
            catch (ArgumentException)
            {
                picture.Width = picture.Height = 72;
            }

            return Append(picture);
        }

        /// <summary>
        /// Appends a content control of the given type; a check box starts with its box.
        /// </summary>
        public IInlineContentControl AppendInlineContentControl(ContentControlType controlType)
        {
            return Append(new InlineContentControl(controlType));
        }

        private T Append<T>(T item) where T : Entity
        {
            ChildEntities.Add(item);
            return item;
        }
    }
}
