using Alsaren.IUS.Common.Client.Interfaces;

namespace ReportTemplateDesigner.Interfaces
{
    /// <summary>
    /// The dialog that adds an image section; the UI manager maps it to its window.
    /// </summary>
    public interface IAddImageSectionPageViewModel : IPageViewModel
    {
    }
}
