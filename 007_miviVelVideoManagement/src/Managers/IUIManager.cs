using System;
using System.Threading.Tasks;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// 页面管理类
    /// </summary>
    public interface IUIManager : IBaseManager, IDisposable
    {
        /// <summary>
        /// 当前页面
        /// </summary>
        IPage CurrentPage { get; }

        /// <summary>
        /// 为特定类型的页面视图模型注册页面创建类
        /// </summary>
        /// <typeparam name="T">页面视图模型类型</typeparam>
        /// <param name="pageCreator">由页面创建者注册到此处，此处不管理对象</param>
        /// <param name="forceRegister">是否强制注册</param>
        void RegisterPageCreator<T>(Func<IPage> pageCreator, bool forceRegister = false) where T : IPageViewModel;

        /// <summary>
        /// 为弹出框注册页面类
        /// </summary>
        /// <param name="createMessageBoxWindow">消息弹出框创建信息</param>
        void RegisterMessageBoxCreator(
          Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> createMessageBoxWindow);

        /// <summary>
        /// 为状态提示框注册页面类
        /// </summary>
        /// <param name="hintMessageIndicatorCreator">提示框</param>
        void RegisterHintMessageIndicatorCreator(Func<IHintMessageIndicator> hintMessageIndicatorCreator);

        /// <summary>
        /// 异步方式从页面注册类中获取并显示对应的页面视图模型的页面
        /// </summary>
        /// <typeparam name="T">页面视图模型类型</typeparam>
        /// <param name="dataContext">页面的视图模型，如果为空，则使用注册过的页面的类型新建一个页面视图模型</param>
        /// <param name="needCached">是否需要缓存，如果需要缓存，在显示下一个页面时，当前页面不会被关闭</param>
        /// <param name="needDisposeLastPage">是否需要释放前一个页面资源，默认关闭前一个页面</param>
        /// <returns>异步创建状态</returns>
        Task ShowPageAsync<T>(IPageViewModel dataContext = null, bool needCached = false, bool needDisposeLastPage = true) where T : IPageViewModel;

        /// <summary>
        /// Raised when the page on top of the display changes.
        /// </summary>
        event EventHandler<TopPageChangedEvent> TopPageChanged;

        /// <summary>
        /// 为特定类型的页面视图模型添加缓存项
        /// </summary>
        /// <typeparam name="T">页面视图模型类型</typeparam>
        void CachePage<T>() where T : IPageViewModel;

        #region 无页面关联的提示信息，请谨慎使用

        /// <summary>
        /// Shows a hint with no owning page through the indicator registered in
        /// RegisterHintMessageIndicatorCreator, so that must be registered first.
        /// </summary>
        void ShowHintMessage(string message);

        #endregion

        #region 消息盒子

        /// <summary>
        /// 显示消息盒子，无页面关联
        /// </summary>
        /// <param name="title">消息盒子的标题</param>
        /// <param name="message">消息盒子的消息内容</param>
        /// <param name="messageBoxButtonEnum">消息盒子的按钮的类型</param>
        /// <param name="owner">关联的页面，必须是当前显示的页面一校，如果不是当前页，则请使用 ShowMessageBoxPageAsync 方法</param>
        /// <returns>用户选择的数据</returns>
        MessageBoxResult ShowMessageBox(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null);

        /// <summary>
        /// 异步显示消息盒子
        /// </summary>
        /// <param name="title">消息盒子的标题</param>
        /// <param name="message">消息盒子的消息内容</param>
        /// <param name="owner">关联的页面，必须是当前显示的页面一校，如果不是当前页，则请使用 ShowMessageBoxPageAsync 方法</param>
        Task<MessageBoxResult> ShowMessageBoxAsync(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null, string negativeText = "", string positiveText = "");

        #endregion

        /// <summary>
        /// 获取页面视图模型
        /// </summary>
        T GetPageViewModel<T>() where T : IPageViewModel;
    }
}
