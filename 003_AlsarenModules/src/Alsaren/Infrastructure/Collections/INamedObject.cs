namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// An object known by a name (its key in a named list).
    /// </summary>
    public interface INamedObject<out T>
    {
        /// <summary>The name.</summary>
        T Name { get; }
    }
}
