// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// The cells of a row.
    /// </summary>
    public class WCellCollection : EntityCollection
    {
        internal WCellCollection(WTableRow owner) : base(owner)
        {
        }

        /// <summary>
        /// The cell at an index.
        /// </summary>
        public new WTableCell this[int index] => (WTableCell)base[index];
    }
}
