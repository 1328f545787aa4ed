using System.Threading.Tasks;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// 页面接口
    /// </summary>
    public interface IPage
    {
        /// <summary>
        /// 页面的视图模型
        /// </summary>
        IPageViewModel ViewModel { get; set; }

        /// <summary>
        /// 异步显示页面
        /// </summary>
        /// <returns>异步状态</returns>
        Task ShowPageAsync();

        /// <summary>
        /// 显示页面
        /// </summary>
        void ShowPage();
    }
}
