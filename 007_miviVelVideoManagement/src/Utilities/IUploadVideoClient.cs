/*
 * Contract for a client that uploads a video file with resume support. It reports progress through
 * ProcessChanged, accepts a cancellation token, and returns upload info from UploadVideo.
 */
using System;
using System.Threading;

using miviVel.Video.Management.Managers;

namespace miviVel.Video.Management.Utilities
{
    public interface IUploadVideoClient
    {
        event EventHandler<UploadRecorderArgs> ProcessChanged;

        string UploadRecorderDic { get; set; }
        string Id { get; set; }

        /// <summary>
        /// 断点续传上传
        /// </summary>
        /// <param name="uploadId">上传Id</param>
        /// <param name="title">视频标题</param>
        /// <param name="filePath">文件路径</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>上传信息</returns>
        UploadInfo UploadVideo(string uploadId, string title, string filePath, CancellationToken cancellationToken);
    }
}
