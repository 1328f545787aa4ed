using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// Tells which items a list gained and which it lost in one change.
    /// </summary>
    public class CollectionChangedArgs<T> : EventArgs
    {
        /// <summary>
        /// Makes the arguments, the removed items first as 003's callers pass them; a null side
        /// means no item on that side.
        /// </summary>
        public CollectionChangedArgs(IEnumerable<T> removedItems, IEnumerable<T> addedItems)
        {
            AddedItems = addedItems == null ? new T[0] : addedItems.ToArray();
            RemovedItems = removedItems == null ? new T[0] : removedItems.ToArray();
        }

        /// <summary>Items the list gained.</summary>
        public IEnumerable<T> AddedItems { get; private set; }

        /// <summary>Items the list lost.</summary>
        public IEnumerable<T> RemovedItems { get; private set; }
    }
}
