namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// Vertical placement of an element in its parent; Middle and Buttom are the other spellings
    /// the callers use for Center and Bottom.
    /// </summary>
    public enum VerticalLayout
    {
        Default,
        Top,
        Center,
        Middle = Center,
        Bottom,
        Buttom = Bottom
    }
}
