namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// Horizontal placement of an element in its parent.
    /// </summary>
    public enum HorizontalLayout
    {
        Default,
        Left,
        Center,
        Right,
        Strip,
        Stretch,
        FlushRight
    }
}
