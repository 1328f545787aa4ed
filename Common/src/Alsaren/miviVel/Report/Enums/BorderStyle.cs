namespace Alsaren.miviVel.Report.Enums
{
    /// <summary>
    /// Border line style a table's borders are set to as a whole.
    /// </summary>
    public enum BorderStyle
    {
        None,
        SingleLine,
        SingleDashLine,
        DoubleLine,
        Dot,
        DotDash,
        Dash
    }
}
