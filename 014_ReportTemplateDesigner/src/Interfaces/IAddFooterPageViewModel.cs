using Alsaren.IUS.Common.Client.Interfaces;

namespace ReportTemplateDesigner.Interfaces
{
    /// <summary>
    /// The dialog that adds a footer or page number; the UI manager maps it to its window.
    /// </summary>
    public interface IAddFooterPageViewModel : IPageViewModel
    {
    }
}
