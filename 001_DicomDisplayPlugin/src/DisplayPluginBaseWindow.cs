/*
 * Base WPF window for the plugin's pages. It binds an IPageViewModel as DataContext and closes
 * itself when that model raises ClosedRequest. Subclasses can supply caption elements that drag
 * the window or toggle maximize on double click. ShowPage marshals the show onto the window's
 * dispatcher through the overridable DoShow.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using Alsaren.IUS.Common.Client.Interfaces;

namespace DicomDisplayPlugin
{
    public class DisplayPluginBaseWindow : Window, IPage
    {
        private IPageViewModel _viewModel;

        public FrameworkElement[] CaptionElements { get; protected set; }

        public IPageViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                // The equality guard keeps the same model from being subscribed twice.
                if (_viewModel != value)
                {
                    // Unsubscribes from the old model before the swap and subscribes the new one
                    // after it. Delegates built from the same method and target compare equal, so
                    // -= removes the earlier handler.
                    OnViewModelChanging();
                    _viewModel = value;
                    this.DataContext = _viewModel;
                    OnViewModelChanged();
                }
            }
        }

        protected virtual void OnViewModelChanged()
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.ClosedRequest += new System.EventHandler(this.OnClosedRequest);
            }
        }

        protected virtual void OnViewModelChanging()
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.ClosedRequest -= new System.EventHandler(this.OnClosedRequest);
            }
        }

        protected DisplayPluginBaseWindow()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Loaded += OnLoaded;
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // CaptionElements must be set before Loaded fires; later assignments get no handlers.
            if (this.CaptionElements != null)
            {
                foreach (var element in CaptionElements)
                {
                    element.MouseLeftButtonDown += (s, e) =>
                    {
                        // A double click toggles between Normal and Maximized only when ResizeMode
                        // is CanResize. Other presses start DragMove.
                        if (e.ClickCount == 2)
                        {
                            if (this.ResizeMode == ResizeMode.CanResize)
                            {
                                if (this.WindowState == WindowState.Normal)
                                    this.WindowState = WindowState.Maximized;
                                else if (this.WindowState == WindowState.Maximized)
                                    this.WindowState = WindowState.Normal;
                            }
                        }
                        else
                        {
                            this.DragMove();
                        }
                    };

                }
            }
        }

        private void OnMinimizedRequest(object sender, System.EventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        public void OnMaximumClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = this.WindowState == WindowState.Maximized
                ? WindowState.Normal
                : WindowState.Maximized;
        }

        public void OnMinimumClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        protected virtual void OnClosedRequest(object sender, System.EventArgs eventArgs)
        {
            // Invoke lets ClosedRequest be raised from any thread.
            this.Dispatcher.Invoke(this.Close);
        }

        public async Task ShowPageAsync()
        {
            // A pool thread blocks on Dispatcher.Invoke, so for a dialog the task completes only
            // after the dialog closes.
            await Task.Run(() =>
            {
                this.ShowPage();
            });
        }

        public void ShowPage()
        {
            this.Dispatcher.Invoke(this.DoShow);
        }

        protected virtual void DoShow()
        {
            this.Show();
        }

        void IPage.SetOnwer(IPage onwerPage)
        {
            if (onwerPage != null)
            {
                // The as cast yields null when the owner is not a Window, which clears Owner.
                this.Owner = onwerPage as Window;
            }
        }
    }
}
