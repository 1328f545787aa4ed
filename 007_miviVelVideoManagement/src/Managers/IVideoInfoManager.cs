using System;
using System.Collections.Generic;

using miviVel.Video.Management.Models;

using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Infrastructures.OrderForms;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// 录制回放管理器接口
    /// </summary>
    public interface IVideoInfoManager : IBaseManager, IDisposable
    {
        /// <summary>
        /// Raised when an upload of a recording finishes.
        /// </summary>
        event EventHandler<UploadRecorderArgs> UploadFinished;

        /// <summary>
        /// Raised as upload progress changes, for the progress display.
        /// </summary>
        event EventHandler<UploadRecorderArgs> ProcessChanged;

        /// <summary>
        /// Raised when the upload information to be created changes.
        /// </summary>
        event EventHandler<UploadRecorderArgs> CreateUploadInfoChanged;

        /// <summary>
        /// 上传视频
        /// </summary>
        /// <param name="uploadId">上传的UploadId</param>
        /// <param name="filePath">视频路径Mp4</param>
        /// <param name="videoTitle">视频标题</param>
        /// <param name="videoDescription">视频描述</param>
        /// <param name="poster">视频poster</param>
        /// <param name="videoPath">视频Fld</param>
        /// <param name="videoPermission">权限</param>
        System.Threading.Tasks.Task<bool> UploadRecorderAsync(string uploadId, string filePath, string videoTitle, string videoDescription, byte[] poster, string videoPath,
            VideoPermissions videoPermission, IEnumerable<VideoLinkItemInfo> checkedItems, string videoId, List<VideoCategoryModel> videoCategoryIds, CurrencyType currencyType, float price,string creatorId = "", List<VideoCategoryModel> videoSecoundCategorys = null);

        /// <summary>
        /// 停止传输
        /// </summary>
        /// <param name="filePath">文件路径</param>
        void StopTrans(string filePath);

        /// <summary>
        /// 从本地获取已有上传记录
        /// </summary>
        void GetUploadList();

        /// <summary>
        /// 上传文件到存储服务器
        /// </summary>
        /// <param name="bytes">文件内容</param>
        System.Threading.Tasks.Task<string> UploadFileToStorageServer(byte[] bytes);

        /// <summary>
        /// 初始需要上传的数据
        /// </summary>
        void Initialize();

        /// <summary>
        /// Starts or resumes the upload of one file, keyed by uploadId. An empty creatorId means no
        /// creator is specified.
        /// </summary>
        void Upload(string uploadId, string title, string filePath, string creatorId = "");

        /// <summary>
        /// 获取媒体文件的时长（秒）
        /// </summary>
        /// <param name="path">媒体文件路径</param>
        int GetMediaTimeLenSecond(string path);
    }
}
