using System;

namespace Alsaren.Infrastructure.Interfaces
{
    /// <summary>
    /// The scanner's window manager.
    /// </summary>
    public interface IUiService
    {
        /// <summary>The window on top, or null.</summary>
        IWindow Top { get; }

        /// <summary>The touch panel's root window.</summary>
        IWindow TouchPanelRoot { get; }

        /// <summary>Raised when another window came on top.</summary>
        event EventHandler TopUiChanged;

        /// <summary>Makes the window named <paramref name="name"/>, passing <paramref name="parameter"/> to it; null when it cannot be made.</summary>
        IWindow CreateWindow(string name, object parameter = null);

        /// <summary>Shows <paramref name="window"/>.</summary>
        void ShowUi(IWindow window);

        /// <summary>Closes every window except those named in <paramref name="except"/>, then calls <paramref name="done"/>.</summary>
        void CancelAllWindow(Action done, bool includeTouchPanel, bool animate, params string[] except);
    }
}
