/*
 * Defines the three VisualStates and the IVisual contract. An IVisual owns an ICinePlayer, reports
 * its State along with a StateChanged event, and has an IsActive flag.
 */
using DisplayPlugin.Common.Managers.Interfaces;
using System;
using Alsaren.IUS.Common;
using Alsaren.miviVel.Common.Vid2.Visuals;

namespace DicomDisplayPlugin.Common.Interfaces
{
    /// <summary>
    /// 当前影像的状态
    /// </summary>
    public enum VisualStates
    {
        Idle,
        FreezedCine,
        FreezedSingle
    }
    /// <summary>
    /// 影像的管理
    /// </summary>
    public interface IVisual
    {
        #region 属性
        ICinePlayer CinePlayer { get; }
        VisualStates State { get; }
        #endregion 属性

        #region 方法

        /// <summary>
        /// Binds a display channel, a start and end frame index and an AlsarenVisual to this
        /// visual, and returns a bool.
        /// </summary>
        bool SetRecord(IVidDisplayChannel displayChannel, int startframeIndex, int endFrameIndex, AlsarenVisual alsarenVisual);

        bool IsActive { get; set; }

        /// <summary>
        /// 状态改变
        /// </summary>
        event EventHandler StateChanged;

        #endregion 方法

    }
}
