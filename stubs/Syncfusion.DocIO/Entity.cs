// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// Base of the document's nodes: knows the node and the collection holding it.
    /// </summary>
    public abstract class Entity : IEntity
    {
        /// <summary>
        /// The node holding this one, or null.
        /// </summary>
        public Entity Owner { get; internal set; }

        /// <summary>
        /// The collection holding this node, or null.
        /// </summary>
        internal EntityCollection Collection { get; set; }
    }
}
