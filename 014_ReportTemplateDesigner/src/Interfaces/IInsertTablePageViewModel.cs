using Alsaren.IUS.Common.Client.Interfaces;

namespace ReportTemplateDesigner.Interfaces
{
    /// <summary>
    /// The dialog that inserts a table; the UI manager maps it to its window.
    /// </summary>
    public interface IInsertTablePageViewModel : IPageViewModel
    {
    }
}
