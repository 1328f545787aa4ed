// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// The rows of a table.
    /// </summary>
    public class WRowCollection : EntityCollection
    {
        internal WRowCollection(WTable owner) : base(owner)
        {
        }

        /// <summary>
        /// The row at an index.
        /// </summary>
        public new WTableRow this[int index] => (WTableRow)base[index];
    }
}
