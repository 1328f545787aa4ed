namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Kind of data a tag binds: general report content or a diagnostic entry.
    /// </summary>
    public enum ElementTagType
    {
        GeneralContent,
        DiagnosticEntryContent
    }
}
