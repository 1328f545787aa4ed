using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Common.Interfaces
{
    /// <summary>
    /// A line of a grid of items.
    /// </summary>
    public interface ILineViewModel
    {
        /// <summary>How many items the line holds.</summary>
        int ColumnNums { get; set; }

        /// <summary>Fills the line with the items' view models.</summary>
        void Initialize(IEnumerable<object> models);
    }
}
