using System.Collections.Generic;

namespace Alsaren.IUS.Common.Args
{
    /// <summary>
    /// The client's name for <see cref="Alsaren.Infrastructure.Collections.CollectionChangedArgs{T}"/>.
    /// </summary>
    public class CollectionChangedArgs<T> : Alsaren.Infrastructure.Collections.CollectionChangedArgs<T>
    {
        /// <summary>Makes the arguments; a null side means no item on that side.</summary>
        public CollectionChangedArgs(IEnumerable<T> addedItems, IEnumerable<T> removedItems)
            : base(removedItems, addedItems)
        {
        }
    }
}
