namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// What happened to one entry of a <see cref="NotifyDictionary{TKey,T}"/>.
    /// </summary>
    public enum ValueChangedAction
    {
        /// <summary>A key was added.</summary>
        Add,

        /// <summary>A key was removed.</summary>
        Remove,

        /// <summary>The value under a key was replaced.</summary>
        Replace,
    }
}
