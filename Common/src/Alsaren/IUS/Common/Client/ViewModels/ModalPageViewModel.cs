namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// The shared client ModalPageViewModel under the name the client parts import.
    /// </summary>
    public abstract class ModalPageViewModel : Alsaren.miviVel.Common.Client.Shared.Common.ViewModels.ModalPageViewModel
    {
        /// <summary>
        /// Whether the page was closed with "don't save" (a third answer beside submit and close).
        /// </summary>
        public bool IsUnSaveClosed { get; private set; }

        /// <summary>
        /// Closes the page with "don't save".
        /// </summary>
        protected void OnUnSaveClose(object sender)
        {
            IsUnSaveClosed = true;
            OnExecuteClose(sender);
        }
    }
}
