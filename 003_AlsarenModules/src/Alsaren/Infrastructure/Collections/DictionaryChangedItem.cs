namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// One changed entry of a dictionary: its key, what happened and the values before and after.
    /// </summary>
    public class DictionaryChangedItem<TKey, T>
    {
        /// <summary>Makes the entry.</summary>
        public DictionaryChangedItem(TKey name, ValueChangedAction action, T oldValue, T newValue)
        {
            Name = name;
            Action = action;
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>The key.</summary>
        public TKey Name { get; private set; }

        /// <summary>What happened.</summary>
        public ValueChangedAction Action { get; private set; }

        /// <summary>The value before (default when added).</summary>
        public T OldValue { get; private set; }

        /// <summary>The value after (default when removed).</summary>
        public T NewValue { get; private set; }
    }
}
