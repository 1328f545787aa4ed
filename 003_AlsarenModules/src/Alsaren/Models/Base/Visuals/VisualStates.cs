namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// States of an image.
    /// </summary>
    public enum VisualStates
    {
        /// <summary>Live scanning.</summary>
        Live,

        /// <summary>Frozen on one frame.</summary>
        FreezedSingle,

        /// <summary>Frozen with a cine loop.</summary>
        FreezedCine,
    }
}
