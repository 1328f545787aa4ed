namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// How a picture fills its size: not at all, stretched, or kept in proportion.
    /// </summary>
    public enum ImageStretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill
    }
}
