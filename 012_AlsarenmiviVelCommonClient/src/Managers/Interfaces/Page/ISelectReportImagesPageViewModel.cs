using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Page
{
    /// <summary>
    /// The page choosing a report's images.
    /// </summary>
    public interface ISelectReportImagesPageViewModel : IPageViewModel
    {    }
}
