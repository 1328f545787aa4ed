using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Newtonsoft.Json;
using miviVel.Video.Management.ViewModels;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// 登录管理器接口
    /// </summary>
    public interface ILoginManager : IBaseManager, IDisposable
    {
        /// <summary>
        /// 是否已登录
        /// </summary>
        bool Logined { get; }

        /// <summary>
        /// 登录事件
        /// </summary>
        event EventHandler<LoginArgs> Login;

        /// <summary>
        /// 注销事件
        /// </summary>
        event EventHandler<LogOffArgs> Logoff;

        /// <summary>
        /// 获取配置文件
        /// </summary>
        AccountProfileConfig AccountProfileConfig { get; }

        /// <summary>
        /// 最近一次登录的属性
        /// </summary>
        AccountProfileConfig.AccountProfile ProfileOfLastLogin { get; }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="processId">进程Id</param>
        /// <param name="accountName">账号</param>
        /// <param name="password">密码</param>
        /// <param name="loginSource">登录界面来源</param>
        /// <param name="rememberPassword">是否记住密码</param>
        /// <param name="autoLogin">是否自动登录</param>
        /// <param name="isOffine">本地离线视频播放</param>
        /// <returns>异步状态</returns>
        Task LoginAsync(int processId, string accountName, string password, LoginSource loginSource,
            bool rememberPassword = true, bool autoLogin = true, bool isOffine = false);

        /// <summary>
        /// 登出
        /// </summary>
        /// <param name="removeProfile">是否移除配置文件</param>
        /// <param name="needKeepConnection">是否保留连接，默认false</param>
        /// <returns>异步状态</returns>
        Task<LogoffStatus> LogOffAsync(bool removeProfile = false, bool needKeepConnection = false);

        /// <summary>
        /// 删除配置文件
        /// </summary>
        /// <param name="accountId">账号Id</param>
        void RemoveAccountProfile(string accountId);

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="acccountId">账号Id</param>
        /// <param name="password">密码</param>
        void ChangePassword(string acccountId, string password);
    }
}
