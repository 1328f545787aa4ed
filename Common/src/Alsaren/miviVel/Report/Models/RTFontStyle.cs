namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Font style switched on for a text element.
    /// </summary>
    public enum RTFontStyle
    {
        Bold,
        Italic,
        Underline,
        Strikeout
    }
}
