namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// How a selector shows its items: ticked check boxes, or its value as text.
    /// </summary>
    public enum SelectorDisplayStyle
    {
        Checkbox,
        TextBox
    }
}
