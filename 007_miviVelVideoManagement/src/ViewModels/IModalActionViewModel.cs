namespace miviVel.Video.Management.ViewModels
{
    /// <summary>
    /// A page that runs one action while it is shown and closes when the action ends.
    /// </summary>
    public interface IModalActionViewModel : IPageViewModel
    {
    }
}
