namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// The shared client BasePageViewModel under the name the client parts import.
    /// </summary>
    public abstract class BasePageViewModel : Alsaren.miviVel.Common.Client.Shared.Common.ViewModels.BasePageViewModel
    {
    }
}
