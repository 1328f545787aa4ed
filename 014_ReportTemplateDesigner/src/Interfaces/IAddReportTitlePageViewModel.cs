using Alsaren.IUS.Common.Client.Interfaces;

namespace ReportTemplateDesigner.Interfaces
{
    /// <summary>
    /// The dialog that adds a report title; the UI manager maps it to its window.
    /// </summary>
    public interface IAddReportTitlePageViewModel : IPageViewModel
    {
    }
}
