using Alsaren.IUS.Common.Client.Interfaces;

namespace ReportTemplateDesigner.Interfaces
{
    /// <summary>
    /// The dialog that asks to save before closing; the UI manager maps it to its window.
    /// </summary>
    public interface ISaveClosingReportTemplatePageViewModel : IPageViewModel
    {
    }
}
