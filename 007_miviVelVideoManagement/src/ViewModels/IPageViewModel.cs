using System;

namespace miviVel.Video.Management.ViewModels
{
    /// <summary>
    /// 表示可以显示的页面的视图模型必须实现的接口
    /// </summary>
    public interface IPageViewModel:IDisposable
    {
        /// <summary>
        /// 指定页面视图模型发出关闭请求
        /// </summary>
        event EventHandler ClosedRequest;

        /// <summary>
        /// 指定页面是否被关闭
        /// </summary>
        bool IsClosed { get; set; }

        /// <summary>
        /// 指定页面关闭后被触发调用，作为事件处理的补充，用于页面关闭后的资源释放
        /// </summary>
        void OnClosed();
    }
}
