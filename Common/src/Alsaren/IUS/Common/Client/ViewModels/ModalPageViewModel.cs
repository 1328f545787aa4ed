namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// The shared client ModalPageViewModel under the name the client parts import.
    /// </summary>
    public abstract class ModalPageViewModel : Alsaren.miviVel.Common.Client.Shared.Common.ViewModels.ModalPageViewModel
    {
    }
}
