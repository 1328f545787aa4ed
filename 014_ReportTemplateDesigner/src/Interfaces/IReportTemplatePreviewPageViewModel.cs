using Alsaren.IUS.Common.Client.Interfaces;

namespace ReportTemplateDesigner.Interfaces
{
    /// <summary>
    /// The dialog that previews the template as a report; the UI manager maps it to its window.
    /// </summary>
    public interface IReportTemplatePreviewPageViewModel : IPageViewModel
    {
    }
}
