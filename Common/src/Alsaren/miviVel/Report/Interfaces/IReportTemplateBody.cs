using System.Collections.Generic;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// Something that holds blocks in order: the document body or a table cell.
    /// </summary>
    public interface IReportTemplateBody : IReportElement
    {
        /// <summary>
        /// The blocks in order.
        /// </summary>
        IReadOnlyList<IBlockElement> Blocks { get; }

        /// <summary>
        /// Appends a block and makes this its parent.
        /// </summary>
        void AddBlock(IBlockElement block);

        /// <summary>
        /// Inserts a block at an index and makes this its parent.
        /// </summary>
        void InsertBlock(IBlockElement block, int index);

        /// <summary>
        /// Removes a block.
        /// </summary>
        void RemoveBlock(IBlockElement block);
    }
}
