namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// The main window's title bar.
    /// </summary>
    public class MainWindowHeader : WindowHeader
    {
    }
}
