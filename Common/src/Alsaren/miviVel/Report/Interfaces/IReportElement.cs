namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// Any node of a report template: the document, a block, a cell or an inline element.
    /// </summary>
    public interface IReportElement
    {
        /// <summary>
        /// Unique id of the node.
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// The node that holds this one; null for the document.
        /// </summary>
        IReportElement Parent { get; set; }
    }
}
