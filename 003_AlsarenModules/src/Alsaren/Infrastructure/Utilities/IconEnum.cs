namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// The product's icons.
    /// </summary>
    public enum IconEnum
    {
        /// <summary>The comment mark (arrow) icon.</summary>
        Mark,
    }
}
