namespace Alsaren.miviVel.Report.Enums
{
    /// <summary>
    /// What the footer dialog adds: text, the page number, or page number and total.
    /// </summary>
    public enum PageFooterAddedType
    {
        Text,
        Number,
        NumberAndTotalNumber
    }
}
