namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// How a row height or column width is taken: Exactly/Fixed hold the set size, Auto/Fit follow
    /// the content (at least the set size).
    /// </summary>
    public enum WidthTypeEnum
    {
        Auto,
        Fit,
        Exactly,
        Fixed
    }
}
