using System;
using System.Collections.Generic;
using DisplayPlugin.Managers.Interfaces.Data;

namespace DisplayPlugin.Common.Managers.Interfaces
{
    /// <summary>
    /// The host's channel to one exam's frames: each frame is one Vid2 image (see
    /// <c>AlsarenImage.FromBytes</c>), downloaded on demand.
    /// </summary>
    public interface IVidDisplayChannel : IDisposable
    {
        /// <summary>
        /// Raised with the index of a frame once its data has arrived.
        /// </summary>
        event EventHandler<int> ImageAchieved;

        /// <summary>
        /// The exam shown.
        /// </summary>
        VidExamData ExamData { get; }

        /// <summary>
        /// The exam's extended data (its tags, see <c>VidExtendedData.FromBytes</c>).
        /// </summary>
        byte[] ExtendedData { get; }

        /// <summary>
        /// The number of frames.
        /// </summary>
        int ImageCount { get; }

        /// <summary>
        /// Frames per second of a cine.
        /// </summary>
        double FrameRate { get; }

        /// <summary>
        /// The frame's Vid2 bytes, or null while it is not downloaded.
        /// </summary>
        byte[] GetImageData(int index);

        /// <summary>
        /// Downloads a frame; <paramref name="force"/> downloads it again when it is there.
        /// </summary>
        void DownloadImageData(int index, bool force);

        /// <summary>
        /// Downloads the given frames.
        /// </summary>
        void DownloadImageDatas(List<int> indices);
    }
}
