/*
 * Code-behind for the uninstall window: the left mouse button drags the whole window, and the
 * uninstall starts from Loaded so the window is on screen before work begins.
 */
using System.Windows;

namespace Uninstaller
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            MouseLeftButtonDown += (sender, e) => { DragMove(); };
            // The view model keeps this window to reach its Dispatcher from the worker thread.
            MainWindowViewModel viewModel = new MainWindowViewModel(this);
            DataContext = viewModel;
            Loaded += (x, y) => { viewModel.OnShow(); };
        }
    }
}
