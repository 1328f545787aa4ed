namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Line style of a cell border or a line element; none and solid are other spellings of None
    /// and SingleLine.
    /// </summary>
    public enum RTBorderStyle
    {
        None,
        SingleLine,
        SingleDashLine,
        DoubleLine,
        Dot,
        DotDash,
        Dash,
        DashDot,
        DashDotDot,
        Dashed,
        Dotted,
        LongDash,
        LongDashDot,
        LongDashDotDot,
        MiddleThickness,
        none = None,
        solid = SingleLine
    }
}
