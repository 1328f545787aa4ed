using System.Collections.Generic;

namespace Alsaren.Models.Base.Persistence
{
    /// <summary>
    /// An adorner (measurement or annotation drawn on an image) saved as a list of named properties.
    /// </summary>
    public interface ISerializableAdorner
    {
        /// <summary>The adorner's type tag.</summary>
        string TypeName { get; }

        /// <summary>The properties to save.</summary>
        IList<AdornerProperty> GetAdornerProperties();

        /// <summary>Restores the adorner from saved properties.</summary>
        void SetAdornerProperties(IList<AdornerProperty> adornerProperties);
    }
}
