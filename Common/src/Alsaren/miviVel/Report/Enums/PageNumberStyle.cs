namespace Alsaren.miviVel.Report.Enums
{
    /// <summary>
    /// What a page number element shows: the current page, or current and last page ("3/7");
    /// PageNumber is 010's name for the latter.
    /// </summary>
    public enum PageNumberStyle
    {
        CurrentNumber,
        CurrentAndLastNumber,
        PageNumber = CurrentAndLastNumber
    }
}
