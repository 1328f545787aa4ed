/*
 * Extends IVisual for replaying a range of frames. It exposes the current, start and end indices
 * and the frame rate, and can change VisualStates.
 */
using DisplayPlugin.Common.Managers.Interfaces;
using Alsaren.miviVel.Common.Vid2;
using Alsaren.miviVel.Common.Vid2.Visuals;
namespace DicomDisplayPlugin.Common.Interfaces
{
    /// <summary>
    /// 影像的管理
    /// </summary>
    public interface IThirdDicomReplayVisual : IVisual
    {
        #region 属性

        int CurrentFrameIndex { get; set; }
        int StartFrameIndex { get; }
        int EndFrameIndex { get; }
        double FrameRate { get; }

        #endregion 属性

        #region 方法
        /// <summary>
        /// Returns the image for one frame role and also hands back a frame rate through the out
        /// parameter.
        /// </summary>
        AlsarenImage GetImage(FrameType frameType, out double framerate);

        void SetFrame(FrameType frameType, int frameIndex);

        void ChangeState(VisualStates visualState);
        #endregion 方法
    }
}
