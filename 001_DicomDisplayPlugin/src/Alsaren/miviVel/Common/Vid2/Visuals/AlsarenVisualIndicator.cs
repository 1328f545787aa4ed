namespace Alsaren.miviVel.Common.Vid2.Visuals
{
    /// <summary>
    /// Which visual of an image a visual is.
    /// </summary>
    public enum AlsarenVisualIndicator : byte
    {
        /// <summary>The image's main (active) visual.</summary>
        Active,

        /// <summary>Another visual of the image.</summary>
        Secondary
    }
}
