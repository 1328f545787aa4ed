// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A row of cells, with its height in points.
    /// </summary>
    public class WTableRow : Entity
    {
        /// <summary>
        /// An empty row.
        /// </summary>
        public WTableRow()
        {
            Cells = new WCellCollection(this);
        }

        /// <summary>
        /// The cells.
        /// </summary>
        public WCellCollection Cells { get; }

        /// <summary>
        /// Height; 0 follows the content.
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// How the height is held.
        /// </summary>
        public TableRowHeightType HeightType { get; set; }
    }
}
