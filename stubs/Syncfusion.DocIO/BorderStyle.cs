// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// Line style of a border.
    /// </summary>
    public enum BorderStyle
    {
        None,
        Single,
        DashSmallGap,
        DashLargeGap,
        Dot,
        DotDash,
        DotDotDash,
        Double,
        Cleared
    }
}
