using System;

namespace DicomDisplayPlugin.Common.Interfaces
{
    /// <summary>
    /// Cine loop player. Disposing it should release playback resources.
    /// </summary>
    public interface ICinePlayer:IDisposable
    {
        /// <summary>
        /// 当前帧发生变化事件
        /// </summary>
        event EventHandler CurrentFrameChanged;

        #region 5个重要的帧
        /// <summary>
        /// 当前模式下，影像的起始帧
        /// </summary>
        IFrame StartFrame { get; }
        /// <summary>
        /// 当前模式下，影像的结束帧
        /// </summary>
        IFrame EndFrame { get; }
        /// <summary>
        /// 一段影像中可自定义的起始帧
        /// </summary>
        IFrame CustomizedStartFrame { get; set; }
        /// <summary>
        /// 一段影像中可自定义的结束帧
        /// </summary>

        IFrame CustomizedEndFrame { get; set; }
        /// <summary>
        /// 当前帧帧
        /// </summary>
        IFrame CurrentFrame { get;}
        /// <summary>
        /// 最大帧
        /// </summary>
        IFrame MaxFrame { get; }
        #endregion

        /// <summary>
        /// 速度
        /// </summary>
        double SpeedValue { get; }
        /// <summary>
        /// 播放速度
        /// </summary>
        int Speed { get; set; }

        /// <summary>
        /// 播放间隔时间
        /// </summary>
        int FrameInterval { get; set; }
        /// <summary>
        /// 播放
        /// </summary>
        void Play();
        /// <summary>
        /// 暂停
        /// </summary>
        void Pause();
        /// <summary>
        /// 跳帧
        /// </summary>
        void Jump();
        /// <summary>
        /// 重置
        /// </summary>
        void Reset();

        /// <summary>
        /// 更新当前帧
        /// </summary>
        void UpdateCurrentFrame();
    }
}
