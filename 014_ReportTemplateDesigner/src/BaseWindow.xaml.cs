/*
 * Base window for the designer's dialogs: it puts a page view model into the DataContext and
 * closes the window when that view model raises ClosedRequest. Derived windows can set
 * CaptionElements, so that dragging those elements moves the window and double-clicking them
 * toggles maximize. Pages open modally through ShowPage or ShowPageAsync.
 */
using System.Threading.Tasks;
using System.Windows;
using Alsaren.IUS.Common.Client.Interfaces;

namespace ReportTemplateDesigner
{
    public class BaseWindow : Window, IPage
    {
        private IPageViewModel _viewModel;

        /// <summary>
        /// Read once when the window loads, so derived classes must assign it before then; null
        /// means no caption behavior.
        /// </summary>
        public FrameworkElement[] CaptionElements { get; protected set; }

        public IPageViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                // Assigning the same instance again returns early, so ClosedRequest is not
                // subscribed twice.
                if (ReferenceEquals(_viewModel, value))
                {
                    return;
                }
                // Unhooks the old view model before the swap, so its close request no longer
                // closes this window.
                OnViewModelChanging();
                _viewModel = value;
                DataContext = _viewModel;
                OnViewModelChanged();
            }
        }

        public BaseWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Loaded += OnLoaded;
        }

        #region Private Events
        protected virtual void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (CaptionElements != null)
            {
                foreach (var element in CaptionElements)
                {
                    // A double click toggles maximized only when ResizeMode is CanResize; any
                    // other click count starts a drag.
                    element.MouseLeftButtonDown += (s, e) =>
                    {
                        if (e.ClickCount == 2)
                        {
                            if (ResizeMode == ResizeMode.CanResize)
                            {
                                switch (WindowState)
                                {
                                    case WindowState.Normal:
                                        WindowState = WindowState.Maximized;

                                        break;
                                    case WindowState.Maximized:
                                        WindowState = WindowState.Normal;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            DragMove();
                        }
                    };
                }
            }
        }

        /// <summary>
        /// ShowPage runs on a pool thread and blocks in Dispatcher.Invoke until the modal dialog
        /// closes, so the returned task completes when the window closes.
        /// </summary>
        public async Task ShowPageAsync()
        {
            await Task.Run(() =>
            {
                ShowPage();
            });
        }

        public virtual void ShowPage()
        {
            Dispatcher.Invoke(ShowDialog);
        }

        /// <summary>
        /// A null owner is ignored; an IPage that is not a Window sets Owner to null.
        /// </summary>
        public void SetOnwer(IPage onwerPage)
        {
            if (onwerPage != null)
            {
                Owner = onwerPage as Window;
            }
        }

        #endregion

        #region Protected Events

        #region Title Bar

        public void OnMaximumClick(object sender, RoutedEventArgs e)
        {
            // A minimized window also goes to Maximized.
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        public void OnMinimumClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        #endregion

        #endregion

        protected virtual void OnViewModelChanging()
        {
            if (ViewModel != null)
            {
                ViewModel.ClosedRequest -= OnClosedRequest;
            }
        }

        protected virtual void OnViewModelChanged()
        {
            if (ViewModel != null)
            {
                ViewModel.ClosedRequest += OnClosedRequest;
            }
        }

        protected virtual void OnClosedRequest(object sender, System.EventArgs eventArgs)
        {
            var vm = sender as Alsaren.IUS.Common.Client.ViewModels.BasePageViewModel;
            vm?.LogSomething("Current page is closing");
            // Invoke lets ClosedRequest be raised from any thread.
            Dispatcher.Invoke(Close);
        }
    }
}
