using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Page
{
    /// <summary>
    /// The page editing a report.
    /// </summary>
    public interface INewReportEditorPageViewModel : IPageViewModel
    {    }
}
