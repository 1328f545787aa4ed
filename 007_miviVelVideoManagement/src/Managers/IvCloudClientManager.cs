/*
 * Declares the client contract for the video learning server. It covers connection and account
 * state, login and logout, and video upload, lookup, listing and deletion. It also covers
 * permission-target lookups, video categories, paid and browsed users, and creating or updating
 * wonderful cases. Account-level changes such as relogin, a replaced connection or a changed
 * password arrive as events, not return values. Most list queries page by keyword, pageIndex and
 * pageSize. Login, HasFeature and GetStorageServerUrl run synchronously, while most other
 * operations return tasks. The interface extends IBaseManager and IDisposable, so callers can
 * dispose an implementation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using miviVel.Video.Management.Models;
using miviVel.Video.Management.Utilities;

using Alsaren.miviVel.Common.Storage.Upload;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Infrastructures.OrderForms;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// vCloud学习系统客户端管理器接口
    /// </summary>
    public interface IvCloudClientManager : IBaseManager, IDisposable
    {
        #region 属性及方法

        /// <summary>
        /// 账号重新登录中
        /// </summary>
        event EventHandler AccountRelogining;

        /// <summary>
        /// 账号重新登录
        /// </summary>
        event EventHandler AccountRelogin;

        /// <summary>
        /// 连接被替换
        /// </summary>
        event EventHandler ConnectionReplaced;

        /// <summary>
        /// 账号密码已修改
        /// </summary>
        event EventHandler<string> AccountPasswordChanged;

        /// <summary>
        /// 服务器url
        /// </summary>
        string ServerUrl { get; }

        /// <summary>
        /// 是否已经连接服务器
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// 账号Id
        /// </summary>
        string AccountId { get; }

        /// <summary>
        /// 账号类型
        /// </summary>
        string RoleType { get; }

        /// <summary>
        /// 上传文件的信息
        /// </summary>
        StorageInfo UploadInfo { get; }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="accountName">账号名称</param>
        /// <param name="password">密码</param>
        /// <param name="loginSource">登录源</param>
        /// <returns>登录结果</returns>
        LoginStatus Login(string accountName, string password, LoginSource loginSource, string clientId, bool isOffine = false);

        /// <summary>
        /// 登出
        /// </summary>
        /// <param name="needKeepConnection">是否保留连接，默认false</param>
        /// <returns>登出结果</returns>
        Task<LogoffStatus> LogoutAsync(bool needKeepConnection = false);

        /// <summary>
        /// 系统默认角色是否拥有录制功能的权限
        /// </summary>
        /// <returns>结果</returns>
        bool HasFeature();

        /// <summary>
        /// 视屏管理，上传视屏获取存储服务器信息
        /// </summary>
        string GetStorageServerUrl();

        /// <summary>
        /// 上传视频
        /// </summary>
        /// <param name="id">VideoId</param>
        /// <param name="title">视频标题</param>
        /// <param name="poster">视频海报</param>
        /// <param name="duration">视频时长</param>
        /// <param name="description">视频说明</param>
        /// <param name="url">视频token</param>
        /// <param name="importance">视频重要度</param>
        /// <param name="permissions">权限</param>
        /// <param name="createTime">创建时间</param>
        /// <param name="updateTime">修改时间</param>
        Task<string> UploadVideo(string id, string title, string poster, int duration, string description, string url,
            VideoImportance importance, VideoPermissions permissions, DateTime createTime, DateTime updateTime, List<VideoLinkItemInfo> videoLinkItems, List<string> videoCategoryIds, CurrencyType currencyType, float price, string creatorId = "", List<string> videoSecoundCategoryIds = null);

        /// <summary>
        /// 获取视频详情
        /// </summary>
        Task<UploadVideoModel> GetVideoInfoById(string videoId);

        /// <summary>
        /// 获取视频列表
        /// </summary>
        Task<ObservableCollection<UploadVideoModel>> GetVideoList(string keyword, int pageIndex, int pageSize);

        /// <summary>
        /// 删除数据
        /// </summary>
        Task DeleteVideo(string Id);

        #region 权限
        /// <summary>
        /// 输出权限用户信息
        /// </summary>
        Task<List<VideoLinkItemInfo>> GetUserInfoAsync(string keyword, int pageIndex, int pageSize);

        /// <summary>
        /// 输出权限用户组信息
        /// </summary>
        Task<List<VideoLinkItemInfo>> GetUserGroupInfoAsync(string keyword, int pageIndex, int pageSize);

        /// <summary>
        /// 输出权限课堂信息
        /// </summary>
        Task<List<VideoLinkItemInfo>> GetClassInfoAsync(string keyword, int pageIndex, int pageSize,string creatorId = "");

        /// <summary>
        /// 输出权限课程信息
        /// </summary>
        Task<List<VideoLinkItemInfo>> GetCourseInfoAsync(string keyword, int pageIndex, int pageSize);

        #endregion

        /// <summary>
        /// Takes only the title, so any duplicate check works on the title text alone, with no
        /// video id to exclude the video being edited.
        /// </summary>
        Task<bool> VerifyDuplicateName(string title);

        /// <summary>
        /// Takes no arguments, so what it returns can only be shaped by state the implementation
        /// already holds, not by caller input.
        /// </summary>
        Task<VideoSettingInfo> GetVideoSettingInfoFromServerAsync();

        /// <summary>
        /// 获取课件分类
        /// </summary>
        Task<List<VideoCategoryModel>> GetVideoCategoriesAsync();

        /// <summary>
        /// 获取一类课件的二级分类
        /// </summary>
        Task<List<VideoCategoryModel>> GetAllFullVideoSecoundCategoriesAsync(string categoryId);

        /// <summary>
        /// Pages the paid users of one video: videoId selects the video, keyword filters, and
        /// pageIndex with pageSize pick the slice.
        /// </summary>
        Task<List<PaidUserModel>> GetVideoPaidUsersAsync(string videoId, string keyword, int pageIndex, int pageSize);

        /// <summary>
        /// Has the same paging shape as the paid-user query but returns BrowsedUserModel entries
        /// for one video.
        /// </summary>
        Task<List<BrowsedUserModel>> GetVideoBrowsedUsersAsync(string videoId, string keyword, int pageIndex, int pageSize);

        /// <summary>
        /// Returns every browsed user of the video in one list, with no keyword or paging, unlike
        /// GetVideoBrowsedUsersAsync, so the whole result is held at once.
        /// </summary>
        Task<List<BrowsedUserModel>> GetVideoAllBrowsedUsersAsync(string videoId);

        #region 精彩病例

        /// <summary>
        /// 创建精彩视频
        /// </summary>
        Task<bool> CreateWonderfulCase(string title, string creatorName, string posterToken, List<string> imageTokens, string videoToken, TerminalFileType terminalFileType,
            BestCasePermissions permissions, string description, string category, string age, GenderType gendertype, string bodyPart, string conclusion);

        /// <summary>
        /// Keeps CreateWonderfulCase's parameter types and order under different names: the fifth
        /// parameter, empty, sits where creation takes videoToken, and a trailing id comes last.
        /// Since most of the parameters are strings, swapped arguments still compile, so match
        /// positions carefully.
        /// </summary>
        Task<bool> UpdateWonderfulCase(string wonderfulCaseName, string currentUserName, string posterToken, List<string> imageTokens, string empty,
            TerminalFileType terminalFileType, BestCasePermissions bestCasePermissions, string wonderfulDescription, string selectedCaseCategory, string age,
            GenderType genderType, string bodyPart, string conclusion,string id);

        #endregion

        #endregion
    }
}
