using System.Collections.Generic;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// A choice of several items.
    /// </summary>
    public interface IMultiSelected : IElement
    {
        /// <summary>
        /// The items to choose from.
        /// </summary>
        List<string> Items { get; set; }
    }
}
