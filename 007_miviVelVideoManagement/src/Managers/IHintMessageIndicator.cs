using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// 提示消息显示器接口
    /// </summary>
    public interface IHintMessageIndicator
    {
        /// <summary>
        /// 显示提示信息
        /// </summary>
        /// <param name="message">提示信息</param>
        void Show(string message);
    }
}
