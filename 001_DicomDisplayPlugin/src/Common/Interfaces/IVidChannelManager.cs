/*
 * Tracks the current IVidDisplayChannel and raises CurrentDisplayChannelChanged. Share is a
 * replaceable delegate taking a string and a bool. Download progress comes in through
 * SetDownloadProgress and goes out through DownloadProgressChanged as a double.
 */
using DisplayPlugin.Common.Managers.Interfaces;
using System;
using Alsaren.IUS.Common;

namespace DicomDisplayPlugin.Common.Interfaces
{
    public interface IVidChannelManager
    {
        event EventHandler CurrentDisplayChannelChanged;

        /// <summary>
        /// 在vid通道调用分享API，ObGraph一定要传holder = true
        /// </summary>
        Action<string, bool> Share { get; set; }

        IVidDisplayChannel CurrentDisplayChannel { get; set; }

        event EventHandler<double> DownloadProgressChanged;

        void SetDownloadProgress(double progress);
    }
}
