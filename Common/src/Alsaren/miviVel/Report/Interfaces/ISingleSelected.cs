using System.Collections.Generic;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// A choice of one item.
    /// </summary>
    public interface ISingleSelected : IElement
    {
        /// <summary>
        /// The items to choose from.
        /// </summary>
        List<string> Items { get; set; }
    }
}
