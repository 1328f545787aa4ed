using System;

namespace DicomDisplayPlugin.Common.Interfaces
{
    /// <summary>
    /// 当前帧
    /// </summary>
    public interface IFrame
    {

        #region Property

        /// <summary>
        /// 帧类型
        /// </summary>
        FrameType FrameType { get; }
        /// <summary>
        /// 帧索引值
        /// </summary>
        int Index { get; }

        /// <summary>
        /// 帧播放时间
        /// </summary>
        double Timestamp { get; }

        #endregion Property
        /// <summary>
        /// 更新
        /// </summary>
        void Update();

        /// <summary>
        /// Returns a separate frame, so a snapshot can be held while the live frame keeps updating.
        /// </summary>
        IFrame Clone();
    }
}
