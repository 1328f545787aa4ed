using System.Collections.Generic;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// An element offering a multiple-choice selector.
    /// </summary>
    public interface IMultiSelected : IElement
    {
        /// <summary>
        /// The choices.
        /// </summary>
        List<string> Items { get; set; }
    }
}
