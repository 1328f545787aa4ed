namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// How a picture fills its box.
    /// </summary>
    public enum ImageStretch
    {
        /// <summary>Kept at its own size.</summary>
        None,

        /// <summary>Stretched to the box, ignoring its proportions.</summary>
        Fill,

        /// <summary>As large as fits, keeping its proportions.</summary>
        Uniform,

        /// <summary>Covering the box, keeping its proportions (cut where it overflows).</summary>
        UniformToFill
    }
}
