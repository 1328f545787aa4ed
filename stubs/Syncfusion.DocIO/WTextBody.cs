// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A body of paragraphs and tables: a section's body, a header, a footer or a table cell.
    /// </summary>
    public class WTextBody : Entity
    {
        /// <summary>
        /// An empty body.
        /// </summary>
        public WTextBody()
        {
            ChildEntities = new EntityCollection(this);
        }

        /// <summary>
        /// The paragraphs and tables in order.
        /// </summary>
        public EntityCollection ChildEntities { get; }

        /// <summary>
        /// Appends an empty paragraph.
        /// </summary>
        public IWParagraph AddParagraph()
        {
            var paragraph = new WParagraph();
            ChildEntities.Add(paragraph);
            return paragraph;
        }

        /// <summary>
        /// Appends an empty table.
        /// </summary>
        public IWTable AddTable()
        {
            var table = new WTable();
            ChildEntities.Add(table);
            return table;
        }
    }
}
