// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using System.Drawing;
using System.IO;
using System.Linq;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A Word document of sections; Save writes it as .docx.
    /// </summary>
    public class WordDocument : Entity
    {
        /// <summary>
        /// An empty document.
        /// </summary>
        public WordDocument()
        {
            Sections = new EntityCollection(this);
        }

        /// <summary>
        /// The sections in order.
        /// </summary>
        public EntityCollection Sections { get; }

        /// <summary>
        /// The page background.
        /// </summary>
        public Background Background { get; } = new Background();

        /// <summary>
        /// Font substitution when the document is laid out.
        /// </summary>
        public FontSettings FontSettings { get; } = new FontSettings();

        /// <summary>
        /// Appends an empty section.
        /// </summary>
        public IWSection AddSection()
        {
            var section = new WSection();
            Sections.Add(section);
            return section;
        }

        /// <summary>
        /// Writes the document as .docx to a file.
        /// </summary>
        public void Save(string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                Save(stream);
            }
        }

        /// <summary>
        /// Writes the document as .docx to a stream.
        /// </summary>
        public void Save(Stream stream)
        {
            DocxWriter.Write(this, stream);
        }

        /// <summary>
        /// One image per section at its page size (96 dots an inch), filled with the page
        /// background: laying the content out needs a layout engine, which is not here.
        /// </summary>
        public Image[] RenderAsImages(ImageType type)
        {
            return Sections.OfType<WSection>().Select(s =>
            {
                var bitmap = new Bitmap((int)(s.PageSetup.PageSize.Width * 96 / 72), (int)(s.PageSetup.PageSize.Height * 96 / 72));
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Background.Type == BackgroundType.Color ? Background.Color : Color.White);
                }

                return (Image)bitmap;
            }).ToArray();
        }
    }
}
