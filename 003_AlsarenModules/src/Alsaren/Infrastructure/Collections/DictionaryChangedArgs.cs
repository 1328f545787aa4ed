using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// The entries of a dictionary that one change touched.
    /// </summary>
    public class DictionaryChangedArgs<TKey, T> : EventArgs
    {
        /// <summary>Makes the arguments.</summary>
        public DictionaryChangedArgs(IEnumerable<DictionaryChangedItem<TKey, T>> modifiedItems)
        {
            ModifiedItems = modifiedItems.ToArray();
        }

        /// <summary>Every touched entry.</summary>
        public IEnumerable<DictionaryChangedItem<TKey, T>> ModifiedItems { get; private set; }

        /// <summary>Values that came in (added or replacing).</summary>
        public IEnumerable<T> AddedItems
        {
            get { return ModifiedItems.Where(x => x.Action != ValueChangedAction.Remove && x.NewValue != null).Select(x => x.NewValue); }
        }

        /// <summary>Values that went out (removed or replaced).</summary>
        public IEnumerable<T> RemovedItems
        {
            get { return ModifiedItems.Where(x => x.Action != ValueChangedAction.Add && x.OldValue != null).Select(x => x.OldValue); }
        }
    }
}
