using System;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.Models
{
    /// <summary>
    /// Where the designer should scroll: an element's index among MaxIndex + 1 blocks.
    /// </summary>
    public class ElementArg : EventArgs
    {
        /// <summary>
        /// Creates the argument.
        /// </summary>
        public ElementArg(int index, int maxIndex)
        {
            Index = index;
            MaxIndex = maxIndex;
        }

        /// <summary>
        /// The element's index.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// The last index.
        /// </summary>
        public int MaxIndex { get; }
    }
}
