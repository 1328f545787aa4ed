using System;
using System.Collections.Generic;
using DisplayPlugin.Common.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces.Data;

namespace DisplayPlugin.Managers.Channel
{
    /// <summary>
    /// The plug-in's side of a host channel: passes every call to the host's channel and raises
    /// its <see cref="ImageAchieved"/> events as its own.
    /// </summary>
    public class VidDisplayChannel : IVidDisplayChannel
    {
        private readonly IVidDisplayChannel _channel;

        /// <summary>
        /// Raised with the index of a frame once its data has arrived.
        /// </summary>
        public event EventHandler<int> ImageAchieved;

        /// <summary>
        /// Wraps the host's channel.
        /// </summary>
        public VidDisplayChannel(IVidDisplayChannel channel)
        {
            _channel = channel;
            _channel.ImageAchieved += OnImageAchieved;
        }

        /// <summary>
        /// The exam shown.
        /// </summary>
        public VidExamData ExamData => _channel.ExamData;

        /// <summary>
        /// The exam's extended data.
        /// </summary>
        public byte[] ExtendedData => _channel.ExtendedData;

        /// <summary>
        /// The number of frames.
        /// </summary>
        public int ImageCount => _channel.ImageCount;

        /// <summary>
        /// Frames per second.
        /// </summary>
        public double FrameRate => _channel.FrameRate;

        /// <summary>
        /// The frame's Vid2 bytes.
        /// </summary>
        public byte[] GetImageData(int index) => _channel.GetImageData(index);

        /// <summary>
        /// Downloads a frame.
        /// </summary>
        public void DownloadImageData(int index, bool force) => _channel.DownloadImageData(index, force);

        /// <summary>
        /// Downloads the given frames.
        /// </summary>
        public void DownloadImageDatas(List<int> indices) => _channel.DownloadImageDatas(indices);

        /// <summary>
        /// Stops passing on the host channel's events; the host channel stays the host's.
        /// </summary>
        public void Dispose()
        {
            _channel.ImageAchieved -= OnImageAchieved;
        }

        private void OnImageAchieved(object sender, int index)
        {
            ImageAchieved?.Invoke(this, index);
        }
    }
}
