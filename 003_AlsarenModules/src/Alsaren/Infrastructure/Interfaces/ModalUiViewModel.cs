using System;
using System.Windows.Input;

namespace Alsaren.Infrastructure.Interfaces
{
    /// <summary>
    /// The view model of a modal window: its name, its cancel command and the event raised when it closes.
    /// </summary>
    public class ModalUiViewModel
    {
        /// <summary>Makes the view model of the window named <paramref name="name"/>.</summary>
        public ModalUiViewModel(string name, ICommand cancel = null)
        {
            Name = name;
            Cancel = cancel;
        }

        /// <summary>Raised when the window has closed.</summary>
        public event EventHandler CloseViewResponded;

        /// <summary>The window's name.</summary>
        public string Name { get; private set; }

        /// <summary>Closes the window without saving.</summary>
        public ICommand Cancel { get; private set; }

        /// <summary>Raises <see cref="CloseViewResponded"/>.</summary>
        public void OnCloseViewResponded()
        {
            CloseViewResponded?.Invoke(this, EventArgs.Empty);
        }
    }
}
