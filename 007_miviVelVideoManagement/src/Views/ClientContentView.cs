/*
 * Abstract user-control base for content pages that keeps its IPageViewModel as the DataContext.
 * Whenever the ViewModel property changes, it moves its ClosedRequest subscription from the old
 * view model to the new one. ShowPageAsync runs ShowPage on a pool thread, and both ShowPage and
 * OnClosedRequest go through the control's dispatcher only while MainWindow.Instance is set.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Views
{
    /// <summary>
    /// 客户端内容视图
    /// </summary>
    public abstract class ClientContentView : UserControl, IPage
    {
        private IPageViewModel _viewModel;

        public IPageViewModel ViewModel
        {
            get
            {
                return this._viewModel;
            }
            set
            {
                // Reassigning the same instance is ignored. Otherwise the old model is unhooked
                // before the swap and the new one is hooked after DataContext is set, in the same
                // order as BaseWindow.
                if (this._viewModel != value)
                {
                    this.OnViewModelChanging();
                    this._viewModel = value;
                    this.DataContext = this._viewModel;
                    this.OnViewModelChanged();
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
        /// 请求关闭触发
        /// </summary>
        protected virtual void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            if (MainWindow.Instance != null)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                }));
            }
        }

        /// <summary>
        /// 异步显示页
        /// </summary>
        public async Task ShowPageAsync()
        {
            // The returned task finishes after ShowPage returns on the worker thread, and ShowPage
            // waits for its dispatcher call.
            await Task.Run(new Action(this.ShowPage));
        }

        /// <summary>
        /// 显示页
        /// </summary>
        public void ShowPage()
        {
            if (MainWindow.Instance != null)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                }));
            }
        }
    }
}
