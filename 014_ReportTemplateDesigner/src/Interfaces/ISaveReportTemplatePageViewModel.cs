using Alsaren.IUS.Common.Client.Interfaces;

namespace ReportTemplateDesigner.Interfaces
{
    /// <summary>
    /// The dialog that names and saves the template; the UI manager maps it to its window.
    /// </summary>
    public interface ISaveReportTemplatePageViewModel : IPageViewModel
    {
    }
}
