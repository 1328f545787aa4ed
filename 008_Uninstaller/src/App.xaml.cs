using System.Windows;
using Uninstaller;

namespace Uninstaller
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Startup and the main window come from StartupUri in App.xaml.
        /// </summary>
        public App()
        {
            // constructor
        }
    }
}
