namespace Alsaren.IUS.Common.Client.Interfaces
{
    /// <summary>
    /// View model of a page that can be shown and closed (the video manager's page contract).
    /// </summary>
    public interface IPageViewModel : global::miviVel.Video.Management.ViewModels.IPageViewModel
    {
    }
}
