using Alsaren.IUS.Common.Client.Interfaces;

namespace ReportTemplateDesigner.Interfaces
{
    /// <summary>
    /// The dialog that sets page size, margins and header/footer heights; the UI manager maps it to its window.
    /// </summary>
    public interface IPageSizeSettingPageViewModel : IPageViewModel
    {
    }
}
