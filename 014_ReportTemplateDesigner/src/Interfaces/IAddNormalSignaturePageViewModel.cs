using Alsaren.IUS.Common.Client.Interfaces;

namespace ReportTemplateDesigner.Interfaces
{
    /// <summary>
    /// The dialog that adds a signature section; the UI manager maps it to its window.
    /// </summary>
    public interface IAddNormalSignaturePageViewModel : IPageViewModel
    {
    }
}
