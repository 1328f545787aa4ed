/*
 * Code-behind for the login window, which keeps the password box and the LoginPageViewModel's
 * Password in step by hand in both directions. Pressing Enter disables the window and runs the
 * view model's login command, and the login manager's Login event enables it again. The window
 * stays topmost from construction until Loaded, and closing it with a Close result shuts the
 * application down.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;

namespace miviVel.Video.Management.Views
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow
    {
        public LoginWindow()
            : base(false)
        {
            this.InitializeComponent();
            this.Topmost = true;
            // The header bar is registered before Loaded so the base class makes it the drag and
            // maximize handle.
            this.CaptionElements = new FrameworkElement[] { this.HeaderBar };
        }

        #region 方法

        protected override void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            base.OnLoaded(sender, routedEventArgs);
            // Topmost is dropped only after the password box has focus and the window is
            // activated, so the window comes to the front on first show without staying above
            // other windows.
            this.Topmost = false;
            this.LoginPasswordBox.Focus();
            this.Activate();
        }

        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();
            if (this.ViewModel != null)
            {
                // This Login subscription is undone in OnViewModelChanging; without that, each new
                // view model would add another OnLogin handler.
                AppManager.Instance.GetManager<ILoginManager>().Login += this.OnLogin;
                if (this.ViewModel is LoginPageViewModel viewModel)
                {
                    viewModel.PropertyChanged += this.OnViewModelPropertyChanged;
                    // A null Password shows as an empty box.
                    this.LoginPasswordBox.Password = viewModel.Password ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// A password the view model takes from a saved profile goes into the password box, which cannot be bound.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The inequality checks here and in the PasswordChanged handler stop a loop. Writing
            // the box raises PasswordChanged, which writes back to the view model only when the
            // two values differ.
            if (e.PropertyName == nameof(LoginPageViewModel.Password) && sender is LoginPageViewModel viewModel
                && this.LoginPasswordBox.Password != (viewModel.Password ?? string.Empty))
            {
                this.LoginPasswordBox.Password = viewModel.Password ?? string.Empty;
            }
        }

        /// <summary>
        /// What is typed into the password box goes to the view model's password.
        /// </summary>
        private void LoginPasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is LoginPageViewModel viewModel && viewModel.Password != this.LoginPasswordBox.Password)
            {
                viewModel.Password = this.LoginPasswordBox.Password;
            }
        }

        /// <summary>
        /// 登录成功响应函数
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="loginArgs">The <see cref="LoginArgs"/> instance containing the event data.</param>
        private void OnLogin(object sender, LoginArgs loginArgs)
        {
            // The main dispatcher runs the change so that a Login event raised off the UI thread
            // can still re-enable the window that the Enter handler disabled.
            AppManager.Instance.MainDispatcher.Invoke(() => this.IsEnabled = true);
        }

        protected override void OnViewModelChanging()
        {
            if (this.ViewModel != null)
            {
                AppManager.Instance.GetManager<ILoginManager>().Login -= this.OnLogin;
                if (this.ViewModel is LoginPageViewModel viewModel)
                {
                    viewModel.PropertyChanged -= this.OnViewModelPropertyChanged;
                }
            }

            // Handlers are removed before the base hook runs, while ViewModel still refers to the
            // old model.
            base.OnViewModelChanging();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Only a Close result ends the application; any other result just closes this window.
            if (this.ViewModel is LoginPageViewModel viewModel && viewModel.Result == ModalPageResult.Close)
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// 键盘按下
        /// </summary>
        private void LoginWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Logger.WriteLineInfo("Key.Enter on Login window");

                // The window stays disabled until the login manager raises Login.
                this.IsEnabled = false;
                (this.DataContext as LoginPageViewModel)?.LoginCommand.Execute(null);
            }
        }

        private void LoginPasswordBox_OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy ||
                e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste)
            {
                // Marking copy, cut and paste as handled in the preview phase keeps them from
                // running in the password box.
                e.Handled = true;
            }
        }
        #endregion
    }
}
