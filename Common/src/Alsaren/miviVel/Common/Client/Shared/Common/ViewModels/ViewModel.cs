namespace Alsaren.miviVel.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// The client view-model base under the name the shared page and command classes use.
    /// </summary>
    public abstract class ViewModel : Alsaren.IUS.Common.Client.ViewModels.ViewModel
    {
    }
}
