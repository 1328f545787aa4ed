using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// A function an image supports (zoom, elastography ...), found by name.
    /// </summary>
    public interface IFunction : INamedObject<string>
    {
    }
}
