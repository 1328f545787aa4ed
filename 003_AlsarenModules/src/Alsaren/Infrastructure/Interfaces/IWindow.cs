namespace Alsaren.Infrastructure.Interfaces
{
    /// <summary>
    /// A window of the scanner's user interface.
    /// </summary>
    public interface IWindow
    {
        /// <summary>The window's view model.</summary>
        ModalUiViewModel ViewModel { get; }
    }
}
