/*
 * Base window that holds an IPageViewModel as its DataContext, closes itself when the view model
 * raises ClosedRequest, and tells the view model through OnClosed as the window starts closing.
 * The ViewModel setter runs the changing hook against the old model before the swap and the
 * changed hook against the new one, so the ClosedRequest handler moves from old to new. Header
 * elements listed in CaptionElements become drag and maximize handles once the window loads.
 * ShowPage and ShowPageAsync show the window through its dispatcher.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Views
{
    /// <summary>
    /// 基窗体类
    /// </summary>
    public class BaseWindow : Window, IPage
    {
        private IPageViewModel _viewModel;

        /// <summary>
        /// 标题栏元素
        /// </summary>
        public FrameworkElement[] CaptionElements { get; protected set; }
        
        public IPageViewModel ViewModel
        {
            get
            {
                return this._viewModel;
            }
            set
            {
                // Assigning the same instance again does nothing, which keeps ClosedRequest from
                // being subscribed twice.
                if (this._viewModel != value)
                {
                    this.OnViewModelChanging();
                    this._viewModel = value;
                    this.DataContext = this._viewModel;
                    this.OnViewModelChanged();
                }
            }
        }

        #region 构造函数

        /// <summary>
        /// 类构造函数
        /// </summary>
        protected BaseWindow()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Loaded += this.OnLoaded;
        }

        #endregion

        #region 方法

        /// <summary>
        /// 窗体载入时触发
        /// </summary>
        protected virtual void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // CaptionElements is read only here, so it has to be set before Loaded, for example in
            // a subclass constructor; elements assigned later get no handlers.
            if (this.CaptionElements != null)
            {
                foreach (FrameworkElement captionElement in this.CaptionElements)
                {
                    captionElement.MouseLeftButtonDown += (s, e) =>
                    {
                        // A double click toggles between normal and maximized only when the window
                        // can resize. A single press starts a drag, and DragMove needs the left
                        // button to be down at that moment.
                        if (e.ClickCount == 2)
                        {
                            if (this.ResizeMode == ResizeMode.CanResize)
                            {
                                if (this.WindowState == WindowState.Normal)
                                {
                                    this.WindowState = WindowState.Maximized;
                                }
                                else if (this.WindowState == WindowState.Maximized)
                                {
                                    this.WindowState = WindowState.Normal;
                                }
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

        /// <summary>
        /// 视图模型改变触发
        /// </summary>
        protected virtual void OnViewModelChanged()
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.ClosedRequest += this.OnClosedRequest;
            }
        }

        /// <summary>
        /// 视图模型变更中触发
        /// </summary>
        protected virtual void OnViewModelChanging()
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.ClosedRequest -= this.OnClosedRequest;
            }
        }

        /// <summary>
        /// 最大化点击
        /// </summary>
        public void OnMaximumClick(object sender, RoutedEventArgs e)
        {
            // From Minimized this also goes to Maximized, since only Maximized maps to Normal.
            this.WindowState = WindowState.Maximized == this.WindowState ? WindowState.Normal : WindowState.Maximized;
        }

        /// <summary>
        /// 最小化点击
        /// </summary>
        public void OnMinimumClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        
        /// <summary>
        /// 请求关闭触发
        /// </summary>
        protected virtual void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            // Close runs through the window's dispatcher, so a ClosedRequest raised on another
            // thread still closes the window on its own thread.
            this.Dispatcher.Invoke(new Action(this.Close));
        }
        
        /// <summary>
        /// 异步显示页
        /// </summary>
        public async Task ShowPageAsync()
        {
            // The returned task completes once the dispatcher has run DoShow, because ShowPage
            // blocks on Dispatcher.Invoke inside the worker.
            await Task.Run(new Action(this.ShowPage));
        }

        /// <summary>
        /// 显示页
        /// </summary>
        public void ShowPage()
        {
            this.Dispatcher.Invoke(new Action(this.DoShow));
        }

        /// <summary>
        /// 显示窗体
        /// </summary>
        protected virtual void DoShow()
        {
            this.Show();
        }
        #endregion

        protected override void OnClosing(CancelEventArgs e)
        {
            // The view model is taken from DataContext rather than from ViewModel, so a
            // DataContext that was set directly is notified too.
            if (this.DataContext is IPageViewModel viewModel)
            {
                viewModel.OnClosed();
            }

            base.OnClosing(e);
        }
    }
}
