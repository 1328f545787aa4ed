using System.Collections.Generic;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// An element that stands as a block of a body: a paragraph, a table, an image list or an atlas.
    /// </summary>
    public interface IBlockElement : IElement
    {
        /// <summary>
        /// The elements the block holds, nested ones included.
        /// </summary>
        IEnumerable<IElement> Elements { get; }
    }
}
