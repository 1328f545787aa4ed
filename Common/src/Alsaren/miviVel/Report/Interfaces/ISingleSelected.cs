using System.Collections.Generic;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// An element offering a single-choice selector.
    /// </summary>
    public interface ISingleSelected : IElement
    {
        /// <summary>
        /// The choices.
        /// </summary>
        List<string> Items { get; set; }
    }
}
