/*
 * Two EventArgs types, each carrying one double progress value fixed in its constructor. Neither
 * one checks the range of the value it is given.
 */
using System;

namespace DicomDisplayPlugin.Common.Interfaces
{
    /// <summary>
    /// 下载影像进度的值
    /// </summary>
    public class DownloadProgressValueEventArgs : EventArgs
    {
        /// <summary>
        /// 进度的值
        /// </summary>
        public double ProgressValue { get; private set; }
        public DownloadProgressValueEventArgs(double value)
        {
            ProgressValue = value;
        }
    }
    /// <summary>
    /// 影像下载进度事件参数
    /// </summary>
    public class DownloadImagesProgressEventArgs : EventArgs
    {
        /// <summary>
        /// 下载的进度
        /// </summary>
        public double Progress
        {
            // This is a get-only auto property, so Progress can be assigned only in the
            // constructor.
            get;
        }

        public DownloadImagesProgressEventArgs(double progress)
        {
            Progress = progress;
        }
    }
}
