namespace Alsaren.miviVel.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// The client page view-model contract under the name the shared page classes use.
    /// </summary>
    public interface IPageViewModel : Alsaren.IUS.Common.Client.Interfaces.IPageViewModel
    {
    }
}
