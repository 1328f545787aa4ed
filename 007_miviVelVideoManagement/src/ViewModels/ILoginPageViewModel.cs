namespace miviVel.Video.Management.ViewModels
{
    /// <summary>
    /// The login page; the UI manager opens <c>LoginWindow</c> for it.
    /// </summary>
    public interface ILoginPageViewModel : IPageViewModel
    {
    }
}
